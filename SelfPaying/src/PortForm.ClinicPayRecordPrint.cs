/*
 * Answers clinic pay record and case history requests through four ASMX web methods on the shared
 * PortForm service, each taking and returning an XML string. Each method parses the request with
 * ToXML, reads its fields by path under request, runs one SQL command through
 * ToOracle.ExecuteSqlToDT, and treats a non-null table with at least one row as success. The reply
 * is a separate ToXML document whose response element gets ResultCode and ErrorMsg, plus a List of
 * Item elements for the three query methods. A failure branch and a catch block rebuild the same
 * layout with ResultCode -1. Every path ends at one GetXmlString return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using SystemModel.DisposeModel;
using System.Xml;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        #region 患者未打印的门诊清单列表

        /// <summary>
        /// Returns the pay record list reply. On success it sends ResultCode 0 and one Item per
        /// returned row. When the query gives no rows or anything throws, it sends ResultCode -1
        /// with exactly one all-empty Item. A one-row success and a failure both carry one Item, so
        /// callers must read ResultCode, not the Item count, to tell them apart.
        /// </summary>
        [WebMethod(Description = "查询患者未打印的门诊清单列表")]
        public string QueryClinicPayRecordList(string strXML)
        {
            // The reply document is built before the try so that the catch block can still write
            // an error reply into it.
            ToXML xmlSubOut = new ToXML();
            xmlSubOut.CreatXml();
            try
            {
                // The request is parsed into its own ToXML instance, separate from the reply. If
                // parsing throws, control goes to the catch block and the reply gets ResultCode
                // -1.
                ToXML xmlSub = new ToXML();
                xmlSub.CreatXml(strXML);
                #region 获取数据
                // Fields are read by path from the document root, so the client must send them as
                // children of a root element named request.
                string TransCode = xmlSub.GetFirstValue("request/TransCode");
                string CardTypeID = xmlSub.GetFirstValue("request/CardTypeID");
                string CardNO = xmlSub.GetFirstValue("request/CardNO");
                string BeginDate = xmlSub.GetFirstValue("request/BeginDate");
                string EndDate = xmlSub.GetFirstValue("request/EndDate");
                string UserID = xmlSub.GetFirstValue("request/UserID");
                #endregion
                // The row count of this result decides both success and how many Item elements the
                // success branch emits.
                string sqlCom = "select  sysdate as systemdate from dual";
                DataTable dataTable = ToOracle.ExecuteSqlToDT(sqlCom);
                // Success needs both a non-null table and at least one row. An empty result is
                // reported the same way as a null one, with ResultCode -1.
                bool ISSucceed = (dataTable != null && dataTable.Rows.Count > 0);
                if (ISSucceed)
                {
                    #region 返回XML数据
                    // ResultCode, ErrorMsg and List are handed to SetNodeValue in that order on
                    // every path, so the reply layout is the same for every outcome.
                    XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "0");
                    xmlSubOut.SetNodeValue("response", xnodeResultCode);
                    XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "成功查询患者未打印的门诊清单列表！");
                    xmlSubOut.SetNodeValue("response", xnodeError);
                    // The List node is filled completely and only then attached to response after
                    // the loop.
                    XmlElement xnodeListOut = xmlSubOut.CreateNode("List", null);
                    // Emits one Item per result row: a two-row table yields two Item elements, and
                    // a one-row table yields one.
                    for (int j = 0; j < dataTable.Rows.Count; j++)
                    {
                        // Each Item holds the same eight children in a fixed order: InvoiceNO,
                        // TotCost, PactName, OperCode, OperDate, Name, RegDate, ReportPrint. All
                        // three branches repeat this order, so a change in one must be mirrored in
                        // the other two.
                        XmlElement xnodeListIn = xmlSubOut.CreateNode("Item", null);
                        XmlElement xnodeInvoiceNO = xmlSubOut.CreateNode("InvoiceNO", "");
                        xnodeListIn.AppendChild(xnodeInvoiceNO);
                        XmlElement xnodeTotCost = xmlSubOut.CreateNode("TotCost", "");
                        xnodeListIn.AppendChild(xnodeTotCost);
                        XmlElement xnodePactName = xmlSubOut.CreateNode("PactName", "");
                        xnodeListIn.AppendChild(xnodePactName);
                        XmlElement xnodeOperCode = xmlSubOut.CreateNode("OperCode", "");
                        xnodeListIn.AppendChild(xnodeOperCode);
                        XmlElement xnodeOperDate = xmlSubOut.CreateNode("OperDate", "");
                        xnodeListIn.AppendChild(xnodeOperDate);
                        XmlElement xnodeName = xmlSubOut.CreateNode("Name", "");
                        xnodeListIn.AppendChild(xnodeName);
                        XmlElement xnodeRegDate = xmlSubOut.CreateNode("RegDate", "");
                        xnodeListIn.AppendChild(xnodeRegDate);
                        XmlElement xnodeReportPrint = xmlSubOut.CreateNode("ReportPrint", "");
                        xnodeListIn.AppendChild(xnodeReportPrint);
                        xnodeListOut.AppendChild(xnodeListIn);
                    }
                    // This branch only runs with at least one row, so the List attached here
                    // always holds at least one Item.
                    xmlSubOut.SetNodeValue("response", xnodeListOut);
                    #endregion
                }
                else
                {
                    #region 返回XML数据
                    // Reached when the table is null or has no rows.
                    XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "-1");
                    xmlSubOut.SetNodeValue("response", xnodeResultCode);
                    XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "查询患者未打印的门诊清单列表失败！");
                    xmlSubOut.SetNodeValue("response", xnodeError);
                    XmlElement xnodeListOut = xmlSubOut.CreateNode("List", null);
                    // Unlike the success branch, this adds exactly one Item with all eight fields
                    // empty, whatever the table held. That gives the same element layout as a
                    // one-row success.
                    XmlElement xnodeListIn = xmlSubOut.CreateNode("Item", null);
                    XmlElement xnodeInvoiceNO = xmlSubOut.CreateNode("InvoiceNO", "");
                    xnodeListIn.AppendChild(xnodeInvoiceNO);
                    XmlElement xnodeTotCost = xmlSubOut.CreateNode("TotCost", "");
                    xnodeListIn.AppendChild(xnodeTotCost);
                    XmlElement xnodePactName = xmlSubOut.CreateNode("PactName", "");
                    xnodeListIn.AppendChild(xnodePactName);
                    XmlElement xnodeOperCode = xmlSubOut.CreateNode("OperCode", "");
                    xnodeListIn.AppendChild(xnodeOperCode);
                    XmlElement xnodeOperDate = xmlSubOut.CreateNode("OperDate", "");
                    xnodeListIn.AppendChild(xnodeOperDate);
                    XmlElement xnodeName = xmlSubOut.CreateNode("Name", "");
                    xnodeListIn.AppendChild(xnodeName);
                    XmlElement xnodeRegDate = xmlSubOut.CreateNode("RegDate", "");
                    xnodeListIn.AppendChild(xnodeRegDate);
                    XmlElement xnodeReportPrint = xmlSubOut.CreateNode("ReportPrint", "");
                    xnodeListIn.AppendChild(xnodeReportPrint);
                    xnodeListOut.AppendChild(xnodeListIn);
                    xmlSubOut.SetNodeValue("response", xnodeListOut);
                    #endregion
                }
            }
            catch (Exception Err)
            {
                #region 返回XML数据
                // Catches anything thrown while parsing, querying or building nodes. The reply
                // then gets ResultCode -1 and the same single empty Item as the failure branch.
                XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "-1");
                xmlSubOut.SetNodeValue("response", xnodeResultCode);
                // Exception.ToString includes the exception type, message and stack trace, so all
                // of that is placed inside ErrorMsg after the fixed prefix.
                XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "系统错误：" + Err.ToString());
                xmlSubOut.SetNodeValue("response", xnodeError);
                XmlElement xnodeListOut = xmlSubOut.CreateNode("List", null);
                XmlElement xnodeListIn = xmlSubOut.CreateNode("Item", null);
                XmlElement xnodeInvoiceNO = xmlSubOut.CreateNode("InvoiceNO", "");
                xnodeListIn.AppendChild(xnodeInvoiceNO);
                XmlElement xnodeTotCost = xmlSubOut.CreateNode("TotCost", "");
                xnodeListIn.AppendChild(xnodeTotCost);
                XmlElement xnodePactName = xmlSubOut.CreateNode("PactName", "");
                xnodeListIn.AppendChild(xnodePactName);
                XmlElement xnodeOperCode = xmlSubOut.CreateNode("OperCode", "");
                xnodeListIn.AppendChild(xnodeOperCode);
                XmlElement xnodeOperDate = xmlSubOut.CreateNode("OperDate", "");
                xnodeListIn.AppendChild(xnodeOperDate);
                XmlElement xnodeName = xmlSubOut.CreateNode("Name", "");
                xnodeListIn.AppendChild(xnodeName);
                XmlElement xnodeRegDate = xmlSubOut.CreateNode("RegDate", "");
                xnodeListIn.AppendChild(xnodeRegDate);
                XmlElement xnodeReportPrint = xmlSubOut.CreateNode("ReportPrint", "");
                xnodeListIn.AppendChild(xnodeReportPrint);
                xnodeListOut.AppendChild(xnodeListIn);
                xmlSubOut.SetNodeValue("response", xnodeListOut);
                #endregion
            }
            // Success, failure and catch all fall through to this single return of the serialized
            // reply.
            return xmlSubOut.GetXmlString();
        }

        #endregion
        #region 患者未打印门诊清单的详细信息

        /// <summary>
        /// Returns the detail reply for one pay record. On success it sends ResultCode 0 and one
        /// Item per row. Unlike the list method, its failure branch sends an empty List, while its
        /// catch block still adds one empty Item.
        /// </summary>
        [WebMethod(Description = "查询患者未打印门诊清单的详细信息")]
        public string QueryClinicPayRecordDetail(string strXML)
        {
            ToXML xmlSubOut = new ToXML();
            xmlSubOut.CreatXml();
            try
            {
                ToXML xmlSub = new ToXML();
                // The request is parsed separately from the reply. A parse exception lands in the
                // catch block below.
                xmlSub.CreatXml(strXML);
                #region 获取数据
                string TransCode = xmlSub.GetFirstValue("request/TransCode");
                // This request is keyed by InvoiceNO instead of the card and date fields used by
                // the list method.
                string InvoiceNO = xmlSub.GetFirstValue("request/InvoiceNO");
                string UserID = xmlSub.GetFirstValue("request/UserID");
                #endregion

                // As in the list method, the row count of this result decides both success and the
                // number of Item elements.
                string sqlCom = "select  sysdate as systemdate from dual";
                DataTable dataTable = ToOracle.ExecuteSqlToDT(sqlCom);
                bool ISSucceed = (dataTable != null && dataTable.Rows.Count > 0);
                if (ISSucceed)
                {
                    #region 返回XML数据
                    // The ResultCode, ErrorMsg, List order matches the other methods so that
                    // clients can read every reply the same way.
                    XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "0");
                    xmlSubOut.SetNodeValue("response", xnodeResultCode);
                    XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "成功查询患者未打印门诊清单的详细信息！");
                    xmlSubOut.SetNodeValue("response", xnodeError);
                    XmlElement xnodeListOut = xmlSubOut.CreateNode("List", null);
                    // Each row yields one Item with ten children in a fixed order, ItemCode
                    // through ExecDept. The failure and catch branches repeat the same order.
                    for (int j = 0; j < dataTable.Rows.Count; j++)
                    {
                        XmlElement xnodeListIn = xmlSubOut.CreateNode("Item", null);
                        XmlElement xnodeItemCode = xmlSubOut.CreateNode("ItemCode", "");
                        xnodeListIn.AppendChild(xnodeItemCode);
                        XmlElement xnodeItemName = xmlSubOut.CreateNode("ItemName", "");
                        xnodeListIn.AppendChild(xnodeItemName);
                        XmlElement xnodeSpecs = xmlSubOut.CreateNode("Specs", "");
                        xnodeListIn.AppendChild(xnodeSpecs);
                        XmlElement xnodeIsDrug = xmlSubOut.CreateNode("IsDrug", "");
                        xnodeListIn.AppendChild(xnodeIsDrug);
                        XmlElement xnodeRetailPrice = xmlSubOut.CreateNode("RetailPrice", "");
                        xnodeListIn.AppendChild(xnodeRetailPrice);
                        XmlElement xnodeQty = xmlSubOut.CreateNode("Qty", "");
                        xnodeListIn.AppendChild(xnodeQty);
                        XmlElement xnodeTotCost = xmlSubOut.CreateNode("TotCost", "");
                        xnodeListIn.AppendChild(xnodeTotCost);
                        XmlElement xnodeRecipeDept = xmlSubOut.CreateNode("RecipeDept", "");
                        xnodeListIn.AppendChild(xnodeRecipeDept);
                        XmlElement xnodeRecipeDoctor = xmlSubOut.CreateNode("RecipeDoctor", "");
                        xnodeListIn.AppendChild(xnodeRecipeDoctor);
                        XmlElement xnodeExecDept = xmlSubOut.CreateNode("ExecDept", "");
                        xnodeListIn.AppendChild(xnodeExecDept);
                        xnodeListOut.AppendChild(xnodeListIn);
                    }
                    xmlSubOut.SetNodeValue("response", xnodeListOut);
                    #endregion
                }
                else
                {
                    #region 返回XML数据
                    // Reached only when the table is null or has zero rows.
                    XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "-1");
                    xmlSubOut.SetNodeValue("response", xnodeResultCode);
                    XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "查询患者未打印门诊清单的详细信息失败！");
                    xmlSubOut.SetNodeValue("response", xnodeError);
                    XmlElement xnodeListOut = xmlSubOut.CreateNode("List", null);
                    // The loop is guarded against a null table. Because this branch runs only when
                    // the table is null or empty, the loop adds no Item, and List is sent empty
                    // here.
                    for (int j = 0; dataTable != null && j < dataTable.Rows.Count; j++)
                    {
                        XmlElement xnodeListIn = xmlSubOut.CreateNode("Item", null);
                        XmlElement xnodeItemCode = xmlSubOut.CreateNode("ItemCode", "");
                        xnodeListIn.AppendChild(xnodeItemCode);
                        XmlElement xnodeItemName = xmlSubOut.CreateNode("ItemName", "");
                        xnodeListIn.AppendChild(xnodeItemName);
                        XmlElement xnodeSpecs = xmlSubOut.CreateNode("Specs", "");
                        xnodeListIn.AppendChild(xnodeSpecs);
                        XmlElement xnodeIsDrug = xmlSubOut.CreateNode("IsDrug", "");
                        xnodeListIn.AppendChild(xnodeIsDrug);
                        XmlElement xnodeRetailPrice = xmlSubOut.CreateNode("RetailPrice", "");
                        xnodeListIn.AppendChild(xnodeRetailPrice);
                        XmlElement xnodeQty = xmlSubOut.CreateNode("Qty", "");
                        xnodeListIn.AppendChild(xnodeQty);
                        XmlElement xnodeTotCost = xmlSubOut.CreateNode("TotCost", "");
                        xnodeListIn.AppendChild(xnodeTotCost);
                        XmlElement xnodeRecipeDept = xmlSubOut.CreateNode("RecipeDept", "");
                        xnodeListIn.AppendChild(xnodeRecipeDept);
                        XmlElement xnodeRecipeDoctor = xmlSubOut.CreateNode("RecipeDoctor", "");
                        xnodeListIn.AppendChild(xnodeRecipeDoctor);
                        XmlElement xnodeExecDept = xmlSubOut.CreateNode("ExecDept", "");
                        xnodeListIn.AppendChild(xnodeExecDept);
                        xnodeListOut.AppendChild(xnodeListIn);
                    }
                    // The empty List is still attached, so the response keeps a List element even
                    // when it has no children.
                    xmlSubOut.SetNodeValue("response", xnodeListOut);
                    #endregion
                }
            }
            catch (Exception Err)
            {
                #region 返回XML数据
                // On any exception the reply gets ResultCode -1 and one Item with all ten fields
                // empty, unlike the empty List from the failure branch above.
                XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "-1");
                xmlSubOut.SetNodeValue("response", xnodeResultCode);
                // As in the list method, the full exception text, including the stack trace,
                // follows the prefix.
                XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "系统错误：" + Err.ToString());
                xmlSubOut.SetNodeValue("response", xnodeError);
                XmlElement xnodeListOut = xmlSubOut.CreateNode("List", null);
                XmlElement xnodeListIn = xmlSubOut.CreateNode("Item", null);
                XmlElement xnodeItemCode = xmlSubOut.CreateNode("ItemCode", "");
                xnodeListIn.AppendChild(xnodeItemCode);
                XmlElement xnodeItemName = xmlSubOut.CreateNode("ItemName", "");
                xnodeListIn.AppendChild(xnodeItemName);
                XmlElement xnodeSpecs = xmlSubOut.CreateNode("Specs", "");
                xnodeListIn.AppendChild(xnodeSpecs);
                XmlElement xnodeIsDrug = xmlSubOut.CreateNode("IsDrug", "");
                xnodeListIn.AppendChild(xnodeIsDrug);
                XmlElement xnodeRetailPrice = xmlSubOut.CreateNode("RetailPrice", "");
                xnodeListIn.AppendChild(xnodeRetailPrice);
                XmlElement xnodeQty = xmlSubOut.CreateNode("Qty", "");
                xnodeListIn.AppendChild(xnodeQty);
                XmlElement xnodeTotCost = xmlSubOut.CreateNode("TotCost", "");
                xnodeListIn.AppendChild(xnodeTotCost);
                XmlElement xnodeRecipeDept = xmlSubOut.CreateNode("RecipeDept", "");
                xnodeListIn.AppendChild(xnodeRecipeDept);
                XmlElement xnodeRecipeDoctor = xmlSubOut.CreateNode("RecipeDoctor", "");
                xnodeListIn.AppendChild(xnodeRecipeDoctor);
                XmlElement xnodeExecDept = xmlSubOut.CreateNode("ExecDept", "");
                xnodeListIn.AppendChild(xnodeExecDept);
                xnodeListOut.AppendChild(xnodeListIn);
                xmlSubOut.SetNodeValue("response", xnodeListOut);
                #endregion
            }
            // Every path of this method reaches this one return.
            return xmlSubOut.GetXmlString();
        }

        #endregion
        #region 更新门诊清单打印状态

        /// <summary>
        /// Returns the print status update reply. Only ResultCode and ErrorMsg are sent, with no
        /// List on any path. ResultCode 0 depends on the same non-empty query result used by the
        /// query methods.
        /// </summary>
        [WebMethod(Description = "更新门诊清单打印状态")]
        public string UpdateClinicPayRecordPrintStatus(string strXML)
        {
            ToXML xmlSubOut = new ToXML();
            xmlSubOut.CreatXml();
            try
            {
                ToXML xmlSub = new ToXML();
                // The request is parsed into its own document. InvoiceNO and UserID are read by
                // path below, the same as in the detail method.
                xmlSub.CreatXml(strXML);
                #region 获取数据
                string TransCode = xmlSub.GetFirstValue("request/TransCode");
                string InvoiceNO = xmlSub.GetFirstValue("request/InvoiceNO");
                string UserID = xmlSub.GetFirstValue("request/UserID");
                #endregion
                // Success here rests on this query returning at least one row, the same rule as
                // the query methods.
                string sqlCom = "select  sysdate as systemdate from dual";
                DataTable dataTable = ToOracle.ExecuteSqlToDT(sqlCom);
                bool ISSucceed = (dataTable != null && dataTable.Rows.Count > 0);
                if (ISSucceed)
                {
                    #region 返回XML数据
                    // ResultCode 0 and a success message are the whole success reply.
                    XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "0");
                    xmlSubOut.SetNodeValue("response", xnodeResultCode);
                    XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "成功更新门诊清单打印状态！");
                    xmlSubOut.SetNodeValue("response", xnodeError);
                    #endregion
                }
                else
                {
                    #region 返回XML数据
                    // ResultCode -1 is sent when the table is null or empty.
                    XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "-1");
                    xmlSubOut.SetNodeValue("response", xnodeResultCode);
                    XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "更新门诊清单打印状态失败！");
                    xmlSubOut.SetNodeValue("response", xnodeError);
                    #endregion
                }
            }
            catch (Exception Err)
            {
                #region 返回XML数据
                // Exceptions give ResultCode -1 and the exception text. This method sends no List
                // in the catch block either, so its callers never receive one.
                XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "-1");
                xmlSubOut.SetNodeValue("response", xnodeResultCode);
                XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "系统错误：" + Err.ToString());
                xmlSubOut.SetNodeValue("response", xnodeError);
                #endregion
            }
            // All three outcomes return through this single serialization call.
            return xmlSubOut.GetXmlString();
        }

        #endregion
        #region 患者未打印的门诊病历列表

        /// <summary>
        /// 病历单打印状态查询
        /// </summary>
        [WebMethod(Description = "查询患者未打印的门诊病历列表")]
        public string QueryCaseHistoryList(string strXML)
        {
            // This is the only method here that writes a TransCode element into its reply. That
            // value is the constant 9001 on every path, whatever TransCode the request carried.
            ToXML xmlSubOut = new ToXML();
            xmlSubOut.CreatXml();
            try
            {
                ToXML xmlSub = new ToXML();
                xmlSub.CreatXml(strXML);
                #region 获取数据
                string TransCode = xmlSub.GetFirstValue("request/TransCode");
                // This request carries PatientID and Flag instead of card, date or invoice fields.
                string PatientID = xmlSub.GetFirstValue("request/PatientID");
                string Flag = xmlSub.GetFirstValue("request/Flag");
                string UserID = xmlSub.GetFirstValue("request/UserID");

                #endregion
                string sqlCom = "select  sysdate as systemdate from dual";
                DataTable dataTable = ToOracle.ExecuteSqlToDT(sqlCom);
                // The same success rule applies: a non-null table with at least one row.
                bool ISSucceed = (dataTable != null && dataTable.Rows.Count > 0);
                if (ISSucceed)
                {
                    #region 返回XML数据
                    // TransCode is written first, before ResultCode, so replies from this method
                    // have four top-level children instead of three.
                    XmlElement xnodeTransCode = xmlSubOut.CreateNode("TransCode", "9001");
                    xmlSubOut.SetNodeValue("response", xnodeTransCode);
                    XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "0");
                    xmlSubOut.SetNodeValue("response", xnodeResultCode);
                    XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "成功查询患者未打印的门诊病历列表！");
                    xmlSubOut.SetNodeValue("response", xnodeError);
                    XmlElement xnodeListOut = xmlSubOut.CreateNode("List", null);
                    // Emits one Item per row, each with eight children from VisitDate to
                    // ReportPrint. The two other branches share this order.
                    for (int j = 0; j < dataTable.Rows.Count; j++)
                    {
                        XmlElement xnodeListIn = xmlSubOut.CreateNode("Item", null);
                        XmlElement xnodeVisitDate = xmlSubOut.CreateNode("VisitDate", "");
                        xnodeListIn.AppendChild(xnodeVisitDate);
                        XmlElement xnodePatientID = xmlSubOut.CreateNode("PatientID", "");
                        xnodeListIn.AppendChild(xnodePatientID);
                        XmlElement xnodePatientName = xmlSubOut.CreateNode("PatientName", "");
                        xnodeListIn.AppendChild(xnodePatientName);
                        XmlElement xnodePatientSexID = xmlSubOut.CreateNode("PatientSexID", "");
                        xnodeListIn.AppendChild(xnodePatientSexID);
                        XmlElement xnodePatientAge = xmlSubOut.CreateNode("PatientAge", "");
                        xnodeListIn.AppendChild(xnodePatientAge);
                        XmlElement xnodeDeptName = xmlSubOut.CreateNode("DeptName", "");
                        xnodeListIn.AppendChild(xnodeDeptName);
                        XmlElement xnodeVisitNO = xmlSubOut.CreateNode("VisitNO", "");
                        xnodeListIn.AppendChild(xnodeVisitNO);
                        XmlElement xnodeReportPrint = xmlSubOut.CreateNode("ReportPrint", "");
                        xnodeListIn.AppendChild(xnodeReportPrint);
                        xnodeListOut.AppendChild(xnodeListIn);
                    }
                    xmlSubOut.SetNodeValue("response", xnodeListOut);
                    #endregion
                }
                else
                {
                    #region 返回XML数据
                    // Failure still writes TransCode 9001 first, then ResultCode -1.
                    XmlElement xnodeTransCode = xmlSubOut.CreateNode("TransCode", "9001");
                    xmlSubOut.SetNodeValue("response", xnodeTransCode);
                    XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "-1");
                    xmlSubOut.SetNodeValue("response", xnodeResultCode);
                    XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "查询患者未打印的门诊病历列表失败！");
                    xmlSubOut.SetNodeValue("response", xnodeError);
                    XmlElement xnodeListOut = xmlSubOut.CreateNode("List", null);
                    // As in the clinic list, failure adds exactly one all-empty Item, so only
                    // ResultCode separates it from a one-row success.
                    XmlElement xnodeListIn = xmlSubOut.CreateNode("Item", null);
                    XmlElement xnodeVisitDate = xmlSubOut.CreateNode("VisitDate", "");
                    xnodeListIn.AppendChild(xnodeVisitDate);
                    XmlElement xnodePatientID = xmlSubOut.CreateNode("PatientID", "");
                    xnodeListIn.AppendChild(xnodePatientID);
                    XmlElement xnodePatientName = xmlSubOut.CreateNode("PatientName", "");
                    xnodeListIn.AppendChild(xnodePatientName);
                    XmlElement xnodePatientSexID = xmlSubOut.CreateNode("PatientSexID", "");
                    xnodeListIn.AppendChild(xnodePatientSexID);
                    XmlElement xnodePatientAge = xmlSubOut.CreateNode("PatientAge", "");
                    xnodeListIn.AppendChild(xnodePatientAge);
                    XmlElement xnodeDeptName = xmlSubOut.CreateNode("DeptName", "");
                    xnodeListIn.AppendChild(xnodeDeptName);
                    XmlElement xnodeVisitNO = xmlSubOut.CreateNode("VisitNO", "");
                    xnodeListIn.AppendChild(xnodeVisitNO);
                    XmlElement xnodeReportPrint = xmlSubOut.CreateNode("ReportPrint", "");
                    xnodeListIn.AppendChild(xnodeReportPrint);
                    xnodeListOut.AppendChild(xnodeListIn);
                    xmlSubOut.SetNodeValue("response", xnodeListOut);
                    #endregion
                }
            }
            catch (Exception Err)
            {
                #region 返回XML数据
                // The catch block keeps the TransCode, ResultCode, ErrorMsg, List order, and
                // carries the exception text and one empty Item.
                XmlElement xnodeTransCode = xmlSubOut.CreateNode("TransCode", "9001");
                xmlSubOut.SetNodeValue("response", xnodeTransCode);
                XmlElement xnodeResultCode = xmlSubOut.CreateNode("ResultCode", "-1");
                xmlSubOut.SetNodeValue("response", xnodeResultCode);
                XmlElement xnodeError = xmlSubOut.CreateNode("ErrorMsg", "系统错误：" + Err.ToString());
                xmlSubOut.SetNodeValue("response", xnodeError);
                XmlElement xnodeListOut = xmlSubOut.CreateNode("List", null);
                XmlElement xnodeListIn = xmlSubOut.CreateNode("Item", null);
                XmlElement xnodeVisitDate = xmlSubOut.CreateNode("VisitDate", "");
                xnodeListIn.AppendChild(xnodeVisitDate);
                XmlElement xnodePatientID = xmlSubOut.CreateNode("PatientID", "");
                xnodeListIn.AppendChild(xnodePatientID);
                XmlElement xnodePatientName = xmlSubOut.CreateNode("PatientName", "");
                xnodeListIn.AppendChild(xnodePatientName);
                XmlElement xnodePatientSexID = xmlSubOut.CreateNode("PatientSexID", "");
                xnodeListIn.AppendChild(xnodePatientSexID);
                XmlElement xnodePatientAge = xmlSubOut.CreateNode("PatientAge", "");
                xnodeListIn.AppendChild(xnodePatientAge);
                XmlElement xnodeDeptName = xmlSubOut.CreateNode("DeptName", "");
                xnodeListIn.AppendChild(xnodeDeptName);
                XmlElement xnodeVisitNO = xmlSubOut.CreateNode("VisitNO", "");
                xnodeListIn.AppendChild(xnodeVisitNO);
                XmlElement xnodeReportPrint = xmlSubOut.CreateNode("ReportPrint", "");
                xnodeListIn.AppendChild(xnodeReportPrint);
                xnodeListOut.AppendChild(xnodeListIn);
                xmlSubOut.SetNodeValue("response", xnodeListOut);
                #endregion
            }
            // Returns the serialized reply built by whichever branch ran.
            return xmlSubOut.GetXmlString();
        }

        #endregion

    }
}
