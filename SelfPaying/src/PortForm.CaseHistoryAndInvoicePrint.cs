/*
 * Exposes three SOAP web methods on the partial PortForm service, each taking a request XML string
 * and returning a response XML string: a detail query for outpatient records, a print-status
 * update, and an invoice print list. Each method builds its response in a ToXML document created
 * before the try block, parses the request into a second ToXML, runs a query that selects the
 * Oracle database date from dual, and branches on whether a non-empty DataTable came back. A
 * returned row gives ResultCode 0 with a success message, a null or empty table gives ResultCode
 * -1, and an exception gives ResultCode -1 with the exception text in ErrorMsg. The two query
 * methods also add a List of Item elements whose children carry empty values in every branch, so
 * callers get the same element layout whatever the outcome. The methods share no state; each call
 * builds its own documents.
 */
using SystemModel.DisposeModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;
using System.Data.OracleClient;

namespace SelfPaying
{
    /// <summary>
    /// PortForm 的摘要说明
    /// </summary>
    public partial class PortForm : WebService
    {

        /// <summary>
        /// Published as an ASMX web method, so callers pass the whole request as one XML string and
        /// get one XML string back; the request fields are read from TransCode, PatientID, Flag,
        /// VisitNO, FilePath and UserID under the request element.
        /// </summary>
        [WebMethod(Description = "查询患者未打印门诊清单的详细信息")]
        public string QueryCaseHistoryDetail(string strXML)
        {
            // The response document is created outside the try so that the catch block can still
            // write ResultCode and ErrorMsg into it and return it; anything handed to it before an
            // exception stays in it, and the catch then adds its own nodes.
            ToXML startXML = new ToXML();
            // The parameterless CreatXml is used for the outgoing document, while the request
            // document below is built from the caller's string with the overload that takes
            // strXML.
            startXML.CreatXml();
            try
            {
                // Parsing happens inside the try, so request XML that makes CreatXml throw ends in
                // the catch branch with ResultCode -1 instead of leaving the web method as an
                // exception.
                ToXML txml = new ToXML();
                txml.CreatXml(strXML);
                String TransCode = txml.GetFirstValue("request/TransCode");
                String PatientID = txml.GetFirstValue("request/PatientID");
                String Flag = txml.GetFirstValue("request/Flag");
                String VisitNO = txml.GetFirstValue("request/VisitNO");
                String FilePath = txml.GetFirstValue("request/FilePath");
                String UserID = txml.GetFirstValue("request/UserID");

                // The statement selects sysdate from dual, Oracle's one-row table, so a query that
                // runs without error yields exactly one row.
                String strSQL = "select  sysdate as systemdate from dual";

                // ExecuteSqlToDT runs the statement and hands back a DataTable; the check below
                // treats a null table and an empty table the same way, as failure.
                DataTable dt = ToOracle.ExecuteSqlToDT(strSQL);
                // Success needs a non-null table with at least one row; with dual's single row,
                // Rows.Count is 1 and this branch is taken.
                if ((dt != null) && (dt.Rows.Count > 0))
                {

                    // ResultCode 0 marks success and -1 marks failure in all three methods; it is
                    // handed to SetNodeValue under response first, then ErrorMsg, then List.
                    XmlElement resultCode = startXML.CreateNode("ResultCode", "0");
                    startXML.SetNodeValue("response", resultCode);

                    // ErrorMsg is sent on success too and then holds the success text, so a caller
                    // has to decide from ResultCode, not from whether ErrorMsg is present.
                    XmlElement errorMsg = startXML.CreateNode("ErrorMsg", "成功查询患者未打印门诊清单的详细信息！");
                    startXML.SetNodeValue("response", errorMsg);

                    // Container nodes such as List and Item are created with a null value, while
                    // leaf elements get an empty string; List is only attached to response once
                    // all its Items are built.
                    XmlElement setValueListNode = startXML.CreateNode("List", null);

                    // One Item is emitted per DataTable row, so the Item count follows the row
                    // count: for the dual query Rows.Count is 1, the loop runs once and List holds
                    // one Item.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Each Item is built fully in memory and appended to List at the end of
                        // the iteration; no column of dt.Rows[i] is read, so every child below is
                        // created with an empty string value.
                        XmlElement setValueNode = startXML.CreateNode("Item", null);

                        // The first group of 22 elements runs in a fixed order from PatientName to
                        // Remark; child61 to child67 sit between ChargeType and FamilySickness, so
                        // the variable numbers do not follow the element order.
                        XmlElement child1 = startXML.CreateNode("PatientName", "");
                        setValueNode.AppendChild(child1);
                        XmlElement child2 = startXML.CreateNode("PatientSexID", "");
                        setValueNode.AppendChild(child2);
                        XmlElement child3 = startXML.CreateNode("PatientAge", "");
                        setValueNode.AppendChild(child3);
                        XmlElement child4 = startXML.CreateNode("Diagnosis", "");
                        setValueNode.AppendChild(child4);
                        XmlElement child5 = startXML.CreateNode("CardType", "");
                        setValueNode.AppendChild(child5);
                        XmlElement child6 = startXML.CreateNode("ChargeType", "");
                        setValueNode.AppendChild(child6);
                        XmlElement child61 = startXML.CreateNode("HealthCareType", "");
                        setValueNode.AppendChild(child61);
                        XmlElement child62 = startXML.CreateNode("MedicalType", "");
                        setValueNode.AppendChild(child62);
                        XmlElement child63 = startXML.CreateNode("PatientIdentity", "");
                        setValueNode.AppendChild(child63);
                        XmlElement child64 = startXML.CreateNode("DateTime", "");
                        setValueNode.AppendChild(child64);
                        XmlElement child65 = startXML.CreateNode("Marriage", "");
                        setValueNode.AppendChild(child65);
                        XmlElement child66 = startXML.CreateNode("DeptName", "");
                        setValueNode.AppendChild(child66);
                        XmlElement child67 = startXML.CreateNode("DoctorName", "");
                        setValueNode.AppendChild(child67);
                        XmlElement child7 = startXML.CreateNode("FamilySickness", "");
                        setValueNode.AppendChild(child7);
                        XmlElement child8 = startXML.CreateNode("PhysicalExamination", "");
                        setValueNode.AppendChild(child8);
                        XmlElement child9 = startXML.CreateNode("MenstrualHistory", "");
                        setValueNode.AppendChild(child9);
                        XmlElement child10 = startXML.CreateNode("PastSicknessHistory", "");
                        setValueNode.AppendChild(child10);
                        XmlElement child11 = startXML.CreateNode("PresentSickness", "");
                        setValueNode.AppendChild(child11);
                        XmlElement child12 = startXML.CreateNode("DrugHypersensitivityHistory", "");
                        setValueNode.AppendChild(child12);
                        XmlElement child13 = startXML.CreateNode("Dispose", "");
                        setValueNode.AppendChild(child13);
                        XmlElement child14 = startXML.CreateNode("Suggestion", "");
                        setValueNode.AppendChild(child14);
                        XmlElement child15 = startXML.CreateNode("Remark", "");
                        setValueNode.AppendChild(child15);

                        // The second group holds the 10 elements ItemClass through Pcost, in the
                        // order shown.
                        XmlElement child16 = startXML.CreateNode("ItemClass", "");
                        setValueNode.AppendChild(child16);
                        XmlElement child17 = startXML.CreateNode("PItemName", "");
                        setValueNode.AppendChild(child17);
                        XmlElement child18 = startXML.CreateNode("PSpec", "");
                        setValueNode.AppendChild(child18);
                        XmlElement child19 = startXML.CreateNode("PQty", "");
                        setValueNode.AppendChild(child19);
                        XmlElement child20 = startXML.CreateNode("PUnit", "");
                        setValueNode.AppendChild(child20);
                        XmlElement child21 = startXML.CreateNode("DoseQty", "");
                        setValueNode.AppendChild(child21);
                        XmlElement child22 = startXML.CreateNode("PSingleDose", "");
                        setValueNode.AppendChild(child22);
                        XmlElement child23 = startXML.CreateNode("PDoseUnit", "");
                        setValueNode.AppendChild(child23);
                        XmlElement child24 = startXML.CreateNode("PDoseFrequency", "");
                        setValueNode.AppendChild(child24);
                        XmlElement child25 = startXML.CreateNode("Pcost", "");
                        setValueNode.AppendChild(child25);

                        // The last group of 3 elements carries VisitNO, PatientID and IDNO,
                        // bringing each Item to 35 children; the failure and catch branches build
                        // the same 35 elements in the same order, so a change to this layout has
                        // to be made in all three places.
                        XmlElement child26 = startXML.CreateNode("VisitNO", "");
                        setValueNode.AppendChild(child26);
                        XmlElement child27 = startXML.CreateNode("PatientID", "");
                        setValueNode.AppendChild(child27);
                        XmlElement child28 = startXML.CreateNode("IDNO", "");
                        setValueNode.AppendChild(child28);

                        // Appending inside the loop keeps the Items in DataTable row order.
                        setValueListNode.AppendChild(setValueNode);
                    }
                    // List is attached after the loop, so however many rows there are the response
                    // holds a single List element containing all Items.
                    startXML.SetNodeValue("response", setValueListNode);
                }
                else
                {
                    // Reached when the table is null or has no rows; ResultCode -1 and a failure
                    // message take the place of the success pair.
                    XmlElement resultCode = startXML.CreateNode("ResultCode", "-1");
                    startXML.SetNodeValue("response", resultCode);

                    XmlElement errorMsg = startXML.CreateNode("ErrorMsg", "查询患者未打印门诊清单的详细信息失败！");
                    startXML.SetNodeValue("response", errorMsg);

                    // Even on failure the response carries a List, so a client reading List/Item
                    // by path finds the same structure as on success.
                    XmlElement setValueListNode = startXML.CreateNode("List", null);
                    // Unlike the success branch there is no loop here: exactly one Item is added,
                    // and all 35 of its children below are empty.
                    XmlElement setValueNode = startXML.CreateNode("Item", null);

                    XmlElement child1 = startXML.CreateNode("PatientName", "");
                    setValueNode.AppendChild(child1);
                    XmlElement child2 = startXML.CreateNode("PatientSexID", "");
                    setValueNode.AppendChild(child2);
                    XmlElement child3 = startXML.CreateNode("PatientAge", "");
                    setValueNode.AppendChild(child3);
                    XmlElement child4 = startXML.CreateNode("Diagnosis", "");
                    setValueNode.AppendChild(child4);
                    XmlElement child5 = startXML.CreateNode("CardType", "");
                    setValueNode.AppendChild(child5);
                    XmlElement child6 = startXML.CreateNode("ChargeType", "");
                    setValueNode.AppendChild(child6);
                    XmlElement child61 = startXML.CreateNode("HealthCareType", "");
                    setValueNode.AppendChild(child61);
                    XmlElement child62 = startXML.CreateNode("MedicalType", "");
                    setValueNode.AppendChild(child62);
                    XmlElement child63 = startXML.CreateNode("PatientIdentity", "");
                    setValueNode.AppendChild(child63);
                    XmlElement child64 = startXML.CreateNode("DateTime", "");
                    setValueNode.AppendChild(child64);
                    XmlElement child65 = startXML.CreateNode("Marriage", "");
                    setValueNode.AppendChild(child65);
                    XmlElement child66 = startXML.CreateNode("DeptName", "");
                    setValueNode.AppendChild(child66);
                    XmlElement child67 = startXML.CreateNode("DoctorName", "");
                    setValueNode.AppendChild(child67);
                    XmlElement child7 = startXML.CreateNode("FamilySickness", "");
                    setValueNode.AppendChild(child7);
                    XmlElement child8 = startXML.CreateNode("PhysicalExamination", "");
                    setValueNode.AppendChild(child8);
                    XmlElement child9 = startXML.CreateNode("MenstrualHistory", "");
                    setValueNode.AppendChild(child9);
                    XmlElement child10 = startXML.CreateNode("PastSicknessHistory", "");
                    setValueNode.AppendChild(child10);
                    XmlElement child11 = startXML.CreateNode("PresentSickness", "");
                    setValueNode.AppendChild(child11);
                    XmlElement child12 = startXML.CreateNode("DrugHypersensitivityHistory", "");
                    setValueNode.AppendChild(child12);
                    XmlElement child13 = startXML.CreateNode("Dispose", "");
                    setValueNode.AppendChild(child13);
                    XmlElement child14 = startXML.CreateNode("Suggestion", "");
                    setValueNode.AppendChild(child14);
                    XmlElement child15 = startXML.CreateNode("Remark", "");
                    setValueNode.AppendChild(child15);

                    XmlElement child16 = startXML.CreateNode("ItemClass", "");
                    setValueNode.AppendChild(child16);
                    XmlElement child17 = startXML.CreateNode("PItemName", "");
                    setValueNode.AppendChild(child17);
                    XmlElement child18 = startXML.CreateNode("PSpec", "");
                    setValueNode.AppendChild(child18);
                    XmlElement child19 = startXML.CreateNode("PQty", "");
                    setValueNode.AppendChild(child19);
                    XmlElement child20 = startXML.CreateNode("PUnit", "");
                    setValueNode.AppendChild(child20);
                    XmlElement child21 = startXML.CreateNode("DoseQty", "");
                    setValueNode.AppendChild(child21);
                    XmlElement child22 = startXML.CreateNode("PSingleDose", "");
                    setValueNode.AppendChild(child22);
                    XmlElement child23 = startXML.CreateNode("PDoseUnit", "");
                    setValueNode.AppendChild(child23);
                    XmlElement child24 = startXML.CreateNode("PDoseFrequency", "");
                    setValueNode.AppendChild(child24);
                    XmlElement child25 = startXML.CreateNode("Pcost", "");
                    setValueNode.AppendChild(child25);

                    XmlElement child26 = startXML.CreateNode("VisitNO", "");
                    setValueNode.AppendChild(child26);
                    XmlElement child27 = startXML.CreateNode("PatientID", "");
                    setValueNode.AppendChild(child27);
                    XmlElement child28 = startXML.CreateNode("IDNO", "");
                    setValueNode.AppendChild(child28);

                    setValueListNode.AppendChild(setValueNode);

                    startXML.SetNodeValue("response", setValueListNode);
                }

            }
            catch (Exception exp)
            {

                // Any exception from parsing, the query or node building lands here; ResultCode is
                // -1 as in the empty-table case, and the two are told apart only by the ErrorMsg
                // text.
                XmlElement resultCode = startXML.CreateNode("ResultCode", "-1");
                startXML.SetNodeValue("response", resultCode);

                // exp.ToString() yields the exception type, message and stack trace, which are
                // appended after the fixed system-error prefix.
                XmlElement errorMsg = startXML.CreateNode("ErrorMsg", "系统错误：" + exp.ToString());
                startXML.SetNodeValue("response", errorMsg);

                // The catch rebuilds the same one-Item, 35-element List so the response shape
                // matches the other two branches; if the exception came after the success branch
                // had already handed nodes to response, those stay and this List follows them.
                XmlElement setValueListNode = startXML.CreateNode("List", null);
                XmlElement setValueNode = startXML.CreateNode("Item", null);

                XmlElement child1 = startXML.CreateNode("PatientName", "");
                setValueNode.AppendChild(child1);
                XmlElement child2 = startXML.CreateNode("PatientSexID", "");
                setValueNode.AppendChild(child2);
                XmlElement child3 = startXML.CreateNode("PatientAge", "");
                setValueNode.AppendChild(child3);
                XmlElement child4 = startXML.CreateNode("Diagnosis", "");
                setValueNode.AppendChild(child4);
                XmlElement child5 = startXML.CreateNode("CardType", "");
                setValueNode.AppendChild(child5);
                XmlElement child6 = startXML.CreateNode("ChargeType", "");
                setValueNode.AppendChild(child6);
                XmlElement child61 = startXML.CreateNode("HealthCareType", "");
                setValueNode.AppendChild(child61);
                XmlElement child62 = startXML.CreateNode("MedicalType", "");
                setValueNode.AppendChild(child62);
                XmlElement child63 = startXML.CreateNode("PatientIdentity", "");
                setValueNode.AppendChild(child63);
                XmlElement child64 = startXML.CreateNode("DateTime", "");
                setValueNode.AppendChild(child64);
                XmlElement child65 = startXML.CreateNode("Marriage", "");
                setValueNode.AppendChild(child65);
                XmlElement child66 = startXML.CreateNode("DeptName", "");
                setValueNode.AppendChild(child66);
                XmlElement child67 = startXML.CreateNode("DoctorName", "");
                setValueNode.AppendChild(child67);
                XmlElement child7 = startXML.CreateNode("FamilySickness", "");
                setValueNode.AppendChild(child7);
                XmlElement child8 = startXML.CreateNode("PhysicalExamination", "");
                setValueNode.AppendChild(child8);
                XmlElement child9 = startXML.CreateNode("MenstrualHistory", "");
                setValueNode.AppendChild(child9);
                XmlElement child10 = startXML.CreateNode("PastSicknessHistory", "");
                setValueNode.AppendChild(child10);
                XmlElement child11 = startXML.CreateNode("PresentSickness", "");
                setValueNode.AppendChild(child11);
                XmlElement child12 = startXML.CreateNode("DrugHypersensitivityHistory", "");
                setValueNode.AppendChild(child12);
                XmlElement child13 = startXML.CreateNode("Dispose", "");
                setValueNode.AppendChild(child13);
                XmlElement child14 = startXML.CreateNode("Suggestion", "");
                setValueNode.AppendChild(child14);
                XmlElement child15 = startXML.CreateNode("Remark", "");
                setValueNode.AppendChild(child15);

                XmlElement child16 = startXML.CreateNode("ItemClass", "");
                setValueNode.AppendChild(child16);
                XmlElement child17 = startXML.CreateNode("PItemName", "");
                setValueNode.AppendChild(child17);
                XmlElement child18 = startXML.CreateNode("PSpec", "");
                setValueNode.AppendChild(child18);
                XmlElement child19 = startXML.CreateNode("PQty", "");
                setValueNode.AppendChild(child19);
                XmlElement child20 = startXML.CreateNode("PUnit", "");
                setValueNode.AppendChild(child20);
                XmlElement child21 = startXML.CreateNode("DoseQty", "");
                setValueNode.AppendChild(child21);
                XmlElement child22 = startXML.CreateNode("PSingleDose", "");
                setValueNode.AppendChild(child22);
                XmlElement child23 = startXML.CreateNode("PDoseUnit", "");
                setValueNode.AppendChild(child23);
                XmlElement child24 = startXML.CreateNode("PDoseFrequency", "");
                setValueNode.AppendChild(child24);
                XmlElement child25 = startXML.CreateNode("Pcost", "");
                setValueNode.AppendChild(child25);

                XmlElement child26 = startXML.CreateNode("VisitNO", "");
                setValueNode.AppendChild(child26);
                XmlElement child27 = startXML.CreateNode("PatientID", "");
                setValueNode.AppendChild(child27);
                XmlElement child28 = startXML.CreateNode("IDNO", "");
                setValueNode.AppendChild(child28);

                setValueListNode.AppendChild(setValueNode);

                startXML.SetNodeValue("response", setValueListNode);

            }

            // GetXmlString serialises the response document; this is the single return point for
            // the success, failure and exception paths.
            return startXML.GetXmlString();
        }

        /// <summary>
        /// Reads TransCode, VisitNO and UserID from the request and answers with only ResultCode
        /// and ErrorMsg; unlike the two query methods it sends no List.
        /// </summary>
        [WebMethod(Description = "更新门诊病历打印状态")]
        public string UpdateCaseHistoryPrintStatus(string strXML)
        {
            // As in the query methods, the response document lives outside the try so the catch
            // can still fill and return it.
            ToXML startXML = new ToXML();
            startXML.CreatXml();
            try
            {
                ToXML txml = new ToXML();
                txml.CreatXml(strXML);
                String TransCode = txml.GetFirstValue("request/TransCode");
                String VisitNO = txml.GetFirstValue("request/VisitNO");
                String UserID = txml.GetFirstValue("request/UserID");

                // The same one-row dual query; the status reported to the caller rests only on
                // whether it returns a row.
                String strSQL = "select  sysdate as systemdate from dual";

                DataTable dt = ToOracle.ExecuteSqlToDT(strSQL);
                // A non-empty table reports success with ResultCode 0; a null or empty table
                // reports -1.
                if ((dt != null) && (dt.Rows.Count > 0))
                {

                    XmlElement resultCode = startXML.CreateNode("ResultCode", "0");
                    startXML.SetNodeValue("response", resultCode);

                    XmlElement errorMsg = startXML.CreateNode("ErrorMsg", "成功更新门诊病历打印状态！");
                    startXML.SetNodeValue("response", errorMsg);

                }
                else
                {
                    XmlElement resultCode = startXML.CreateNode("ResultCode", "-1");
                    startXML.SetNodeValue("response", resultCode);

                    XmlElement errorMsg = startXML.CreateNode("ErrorMsg", "更新门诊病历打印状态失败！");
                    startXML.SetNodeValue("response", errorMsg);

                }

            }
            catch (Exception exp)
            {

                // An exception reports -1 with the exception text, the same shape as the
                // empty-table branch but with the system-error message.
                XmlElement resultCode = startXML.CreateNode("ResultCode", "-1");
                startXML.SetNodeValue("response", resultCode);

                XmlElement errorMsg = startXML.CreateNode("ErrorMsg", "系统错误：" + exp.ToString());
                startXML.SetNodeValue("response", errorMsg);

            }

            // The response holds ResultCode and ErrorMsg under response and nothing else.
            return startXML.GetXmlString();
        }

        /// <summary>
        /// Reads TransCode, PatientID, BeginDate, EndDate and UserID from the request and returns a
        /// List of invoice Items after ResultCode and ErrorMsg.
        /// </summary>
        [WebMethod(Description = "获取发票打印列表")]
        public string QueryInvoiceReportList(string strXML)
        {
            // The response document is created before the try, as in the other two methods, so the
            // catch can write into it.
            ToXML startXML = new ToXML();
            startXML.CreatXml();
            try
            {
                ToXML txml = new ToXML();
                txml.CreatXml(strXML);
                String TransCode = txml.GetFirstValue("request/TransCode");
                String PatientID = txml.GetFirstValue("request/PatientID");
                String BeginDate = txml.GetFirstValue("request/BeginDate");
                String EndDate = txml.GetFirstValue("request/EndDate");
                String UserID = txml.GetFirstValue("request/UserID");

                // Again the one-row dual query, so in the success branch the loop below runs once
                // and List holds one Item.
                String strSQL = "select  sysdate as systemdate from dual";

                DataTable dt = ToOracle.ExecuteSqlToDT(strSQL);
                // The same rule as in QueryCaseHistoryDetail: a non-null, non-empty table selects
                // the success branch.
                if ((dt != null) && (dt.Rows.Count > 0))
                {

                    XmlElement resultCode = startXML.CreateNode("ResultCode", "0");
                    startXML.SetNodeValue("response", resultCode);

                    XmlElement errorMsg = startXML.CreateNode("ErrorMsg", "成功获取发票打印列表！");
                    startXML.SetNodeValue("response", errorMsg);

                    XmlElement setValueListNode = startXML.CreateNode("List", null);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Each invoice Item has 5 children, all created with empty values since no
                        // column of the current row is read.
                        XmlElement setValueNode = startXML.CreateNode("Item", null);

                        XmlElement child1 = startXML.CreateNode("InvoiceID", "");
                        setValueNode.AppendChild(child1);
                        XmlElement child2 = startXML.CreateNode("InvoiceDate", "");
                        setValueNode.AppendChild(child2);
                        XmlElement child3 = startXML.CreateNode("InvoiceDept", "");
                        setValueNode.AppendChild(child3);
                        XmlElement child4 = startXML.CreateNode("InvoiceAmount", "");
                        setValueNode.AppendChild(child4);
                        // isPrint starts in lower case, unlike its siblings; XML element names are
                        // case-sensitive, so clients have to match it exactly.
                        XmlElement child5 = startXML.CreateNode("isPrint", "");
                        setValueNode.AppendChild(child5);

                        setValueListNode.AppendChild(setValueNode);
                    }
                    // List goes under response after the loop, following ResultCode and ErrorMsg.
                    startXML.SetNodeValue("response", setValueListNode);
                }
                else
                {
                    // Null or empty result: ResultCode -1 and the failure text, still followed by
                    // a one-Item List.
                    XmlElement resultCode = startXML.CreateNode("ResultCode", "-1");
                    startXML.SetNodeValue("response", resultCode);

                    XmlElement errorMsg = startXML.CreateNode("ErrorMsg", "获取发票打印列表失败！");
                    startXML.SetNodeValue("response", errorMsg);

                    // The same 5-element Item as in the success branch, built once without a loop,
                    // so the invoice response shape does not change with the outcome; edits to the
                    // Item layout belong in all three branches.
                    XmlElement setValueListNode = startXML.CreateNode("List", null);
                    XmlElement setValueNode = startXML.CreateNode("Item", null);

                    XmlElement child1 = startXML.CreateNode("InvoiceID", "");
                    setValueNode.AppendChild(child1);
                    XmlElement child2 = startXML.CreateNode("InvoiceDate", "");
                    setValueNode.AppendChild(child2);
                    XmlElement child3 = startXML.CreateNode("InvoiceDept", "");
                    setValueNode.AppendChild(child3);
                    XmlElement child4 = startXML.CreateNode("InvoiceAmount", "");
                    setValueNode.AppendChild(child4);
                    XmlElement child5 = startXML.CreateNode("isPrint", "");
                    setValueNode.AppendChild(child5);

                    setValueListNode.AppendChild(setValueNode);

                    startXML.SetNodeValue("response", setValueListNode);
                }

            }
            catch (Exception exp)
            {

                // Exceptions report -1 with the system-error prefix plus the exception text,
                // followed by the same one-Item List.
                XmlElement resultCode = startXML.CreateNode("ResultCode", "-1");
                startXML.SetNodeValue("response", resultCode);

                XmlElement errorMsg = startXML.CreateNode("ErrorMsg", "系统错误：" + exp.ToString());
                startXML.SetNodeValue("response", errorMsg);

                XmlElement setValueListNode = startXML.CreateNode("List", null);
                XmlElement setValueNode = startXML.CreateNode("Item", null);

                XmlElement child1 = startXML.CreateNode("InvoiceID", "");
                setValueNode.AppendChild(child1);
                XmlElement child2 = startXML.CreateNode("InvoiceDate", "");
                setValueNode.AppendChild(child2);
                XmlElement child3 = startXML.CreateNode("InvoiceDept", "");
                setValueNode.AppendChild(child3);
                XmlElement child4 = startXML.CreateNode("InvoiceAmount", "");
                setValueNode.AppendChild(child4);
                XmlElement child5 = startXML.CreateNode("isPrint", "");
                setValueNode.AppendChild(child5);

                setValueListNode.AppendChild(setValueNode);

                startXML.SetNodeValue("response", setValueListNode);

            }

            // Serialises and returns the response built by whichever branch ran.
            return startXML.GetXmlString();
        }
    }
}
