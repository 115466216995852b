/*
 * Answers three web service calls that each take a request XML string, read fields under Request,
 * run Oracle queries through ToOracle.ExecuteSqlToDT, and return an XML string built with ToXML.
 * One call lists the bill items of a receipt, one returns a list of fixed-text items, and one
 * looks up a patient's current hospital stay with charge and prepayment totals. Each call follows
 * the same path. It creates the response and parses the request, then fills ResultCode, ErrorMsg
 * and data elements in one of three branches: rows found, no rows, or exception. Finally it passes
 * the request and response text to AddLog.AddTxt and returns the serialized response. Every value
 * inserted into SQL text first has its single quotes doubled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using SystemModel;
using SystemModel.DisposeModel;
using System.Xml;

namespace SelfPaying
{
    /// <summary>
    /// PortForm 的摘要说明
    /// </summary>
    public partial class PortForm : System.Web.Services.WebService
    {

        #region CW006查询缴费记录详细
        /// <summary>
        /// [CW006]查询缴费记录详细
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "查询缴费记录详细")]
        public string QueryPayRecordDetail(string strXML)
        {
            // The response is created before the try so that the catch block can still fill it and
            // return it. Only the request side below passes text to CreatXml. The response starts
            // from the no-argument overload.
            ToXML toXML = new ToXML();
            toXML.CreatXml();
            try
            {
                ToXML requestXml = new ToXML();
                // If the request text cannot be loaded and this call throws, control goes to the
                // catch, which answers ResultCode -1 with the exception text.
                requestXml.CreatXml(strXML);

                // Each value is read by its path under the Request root. Only InvoiceNO is used in
                // the SQL below.
                string TransCode = requestXml.GetFirstValue("Request/TransCode");
                string InvoiceNO = requestXml.GetFirstValue("Request/InvoiceNO");
                string RegisterNO = requestXml.GetFirstValue("Request/RegisterNO");
                string UserID = requestXml.GetFirstValue("Request/UserID");

                //查询信息
                string sql = "select * from OUTP_BILL_ITEMS   where rcpt_no='" + (InvoiceNO ?? "").Replace("'", "''") + "'";


                // The receipt number is compared with rcpt_no after each single quote is doubled,
                // so the value stays inside the literal. A null InvoiceNO becomes an empty literal
                // instead of throwing on Replace. Every column is selected, but only five are read
                // below.
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                // A null table and an empty table both take the failure branch. A receipt with
                // three item rows produces three Item elements.
                if (dt != null && dt.Rows.Count> 0)
                {
                    // On success, ResultCode is "0" and ErrorMsg carries a fixed confirmation
                    // message. Both are set before the List node.
                    XmlElement rtnCode = toXML.CreateNode("ResultCode", "0");
                    toXML.SetNodeValue("response", rtnCode);
                    XmlElement rtnMessage = toXML.CreateNode("ErrorMsg", "成功查询缴费记录详细！");
                    toXML.SetNodeValue("response", rtnMessage);
                    // The List element is built on its own and is attached to the response only
                    // after the loop has appended all of its items.
                    XmlElement listNode = toXML.CreateNode("List", null);

                    // One Item is added per row, in the order the query returned them. The SQL has
                    // no ORDER BY, so that order is whatever the database gives.
                    for (int i = 0; i < dt.Rows.Count; i++)//for发票表
                    {

                        DataRow drrcpt = dt.Rows[i];
                        XmlElement itemNode = toXML.CreateNode("Item", null);

                        // The columns map as follows: ITEM_NAME to ItemName, AMOUNT to Quantity,
                        // UNITS to Unit, ITEM_PRICE to Price and CHARGES to Cost. A DBNull column
                        // becomes empty text through ToString.
                        XmlElement itemName = toXML.CreateNode("ItemName", drrcpt["ITEM_NAME"].ToString());
                        itemNode.AppendChild(itemName);

                        XmlElement Quantity = toXML.CreateNode("Quantity", drrcpt["AMOUNT"].ToString());
                        itemNode.AppendChild(Quantity);
                        XmlElement unit = toXML.CreateNode("Unit", drrcpt["UNITS"].ToString());
                        itemNode.AppendChild(unit);

                        XmlElement price = toXML.CreateNode("Price", drrcpt["ITEM_PRICE"].ToString());
                        itemNode.AppendChild(price);


                        XmlElement Cost = toXML.CreateNode("Cost", drrcpt["CHARGES"].ToString());
                        itemNode.AppendChild(Cost);

                        listNode.AppendChild(itemNode);
                    }
                    // The List is attached once, after every row has been appended to it.
                    toXML.SetNodeValue("response", listNode);
                }
                else
                {
                    // The no-rows branch keeps the same List/Item/field layout as the success
                    // branch, so a parser finds the same element names. Every field holds the same
                    // fixed text, and only ResultCode -1 and ErrorMsg tell the two branches apart.
                    XmlElement rtnCode = toXML.CreateNode("ResultCode", "-1");
                    toXML.SetNodeValue("response", rtnCode);
                    XmlElement rtnMessage = toXML.CreateNode("ErrorMsg", "查询缴费记录详细失败！");
                    toXML.SetNodeValue("response", rtnMessage);

                    // This branch always holds exactly one Item, whatever the request contained.
                    XmlElement listNode = toXML.CreateNode("List", null);



                    XmlElement itemNode = toXML.CreateNode("Item", null);

                    XmlElement itemName = toXML.CreateNode("ItemName", "缴费成功！");
                    itemNode.AppendChild(itemName);

                    XmlElement Quantity = toXML.CreateNode("Quantity", "缴费成功！");
                    itemNode.AppendChild(Quantity);
                    XmlElement unit = toXML.CreateNode("Unit", "缴费成功！");
                    itemNode.AppendChild(unit);

                    XmlElement price = toXML.CreateNode("Price", "缴费成功！");
                    itemNode.AppendChild(price);

                    XmlElement Cost = toXML.CreateNode("Cost", "缴费成功！");
                    itemNode.AppendChild(Cost);

                    listNode.AppendChild(itemNode);


                    toXML.SetNodeValue("response", listNode);
                }
            }
            catch (Exception ex)
            {
                // The catch builds the same layout as the no-rows branch. ErrorMsg gets
                // ex.ToString(), which carries the exception type, message and stack trace, not
                // just the message.
                XmlElement rtnCode = toXML.CreateNode("ResultCode", "-1");
                toXML.SetNodeValue("response", rtnCode);
                XmlElement rtnMessage = toXML.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                toXML.SetNodeValue("response", rtnMessage);
                XmlElement listNode = toXML.CreateNode("List", null);
                XmlElement itemNode = toXML.CreateNode("Item", null);

                XmlElement itemName = toXML.CreateNode("ItemName", "缴费成功！");
                itemNode.AppendChild(itemName);

                XmlElement Quantity = toXML.CreateNode("Quantity", "缴费成功！");
                itemNode.AppendChild(Quantity);
                XmlElement unit = toXML.CreateNode("Unit", "缴费成功！");
                itemNode.AppendChild(unit);

                XmlElement price = toXML.CreateNode("Price", "缴费成功！");
                itemNode.AppendChild(price);

                XmlElement Cost = toXML.CreateNode("Cost", "缴费成功！");
                itemNode.AppendChild(Cost);

                listNode.AppendChild(itemNode);


                toXML.SetNodeValue("response", listNode);
            }

            // Logging runs outside the try, so an exception thrown by AddLog.AddTxt reaches the
            // web method's caller instead of being turned into an XML error. GetXmlString is
            // called twice, once for the log and once for the return value.
            AddLog.AddTxt("接口名称：QueryPayRecordDetail" + "入参：" + strXML + "出参：" + toXML.GetXmlString(), "接口出入参", "Log");
            return toXML.GetXmlString();
        }
        #endregion
        #region CW007查询处方费用明细（医保）
        /// <summary>
        /// [CW007]查询处方费用明细（医保）
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "查询处方费用明细（医保）")]
        public string QueryToPayDetailSI(string strXML)
        {
            // This follows the same structure as the receipt lookup above: the response is created
            // before the try and the request is parsed inside it.
            ToXML toXML = new ToXML();
            toXML.CreatXml();
            try
            {
                ToXML requestXml = new ToXML();
                requestXml.CreatXml(strXML);

                // The SQL text below is a constant and uses none of these four values, so the
                // response does not change with RecipeDate or RecipeSEQ.
                string TransCode = requestXml.GetFirstValue("Request/TransCode");
                string RecipeDate = requestXml.GetFirstValue("Request/RecipeDate");
                string RecipeSEQ = requestXml.GetFirstValue("Request/RecipeSEQ");
                string UserID = requestXml.GetFirstValue("Request/UserID");

                //查询信息
                string sql = "select  sysdate as systemdate from dual";


                // Selecting sysdate from Oracle's single-row dual table yields one row whenever
                // the call succeeds. The success loop therefore normally emits exactly one Item.
                // The returned date column is not read.
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                if (dt != null && dt.Rows.Count  > 0)
                {
                    // ResultCode "0" and a fixed message are set before the List, as in the other
                    // calls.
                    XmlElement rtnCode = toXML.CreateNode("ResultCode", "0");
                    toXML.SetNodeValue("response", rtnCode);
                    XmlElement rtnMessage = toXML.CreateNode("ErrorMsg", "成功查询处方费用明细（医保）！");
                    toXML.SetNodeValue("response", rtnMessage);
                    XmlElement listNode = toXML.CreateNode("List", null);

                    // The loop runs once per returned row. Each of the seventeen child elements
                    // gets the same fixed text rather than a database value.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        XmlElement itemNode = toXML.CreateNode("Item", null);

                        // This local is named RecipeSEQr because a local called RecipeSEQ already
                        // holds the request value in this scope, and C# forbids a second local
                        // with the same name.
                        XmlElement RecipeSEQr = toXML.CreateNode("RecipeSEQ", "缴费成功！");
                        itemNode.AppendChild(RecipeSEQr);
                        XmlElement Num = toXML.CreateNode("Num", "缴费成功！");
                        itemNode.AppendChild(Num);
                        XmlElement Code = toXML.CreateNode("Code", "缴费成功！");
                        itemNode.AppendChild(Code);
                        XmlElement Name = toXML.CreateNode("Name", "缴费成功！");
                        itemNode.AppendChild(Name);
                        XmlElement Unit = toXML.CreateNode("Unit", "缴费成功！");
                        itemNode.AppendChild(Unit);
                        XmlElement Spec = toXML.CreateNode("Spec", "缴费成功！");
                        itemNode.AppendChild(Spec);
                        XmlElement Price = toXML.CreateNode("Price", "缴费成功！");
                        itemNode.AppendChild(Price);
                        XmlElement Quantity = toXML.CreateNode("Quantity", "缴费成功！");
                        itemNode.AppendChild(Quantity);
                        XmlElement Cost = toXML.CreateNode("Cost", "缴费成功！");
                        itemNode.AppendChild(Cost);
                        XmlElement deptCode = toXML.CreateNode("deptCode", "缴费成功！");
                        itemNode.AppendChild(deptCode);
                        XmlElement deptName = toXML.CreateNode("deptName", "缴费成功！");
                        itemNode.AppendChild(deptName);
                        XmlElement doctCode = toXML.CreateNode("doctCode", "缴费成功！");
                        itemNode.AppendChild(doctCode);
                        XmlElement doctName = toXML.CreateNode("doctName", "缴费成功！");
                        itemNode.AppendChild(doctName);
                        XmlElement operName = toXML.CreateNode("operName", "缴费成功！");
                        itemNode.AppendChild(operName);
                        XmlElement CenterId = toXML.CreateNode("CenterId", "缴费成功！");
                        itemNode.AppendChild(CenterId);
                        XmlElement Use = toXML.CreateNode("Use", "缴费成功！");
                        itemNode.AppendChild(Use);
                        XmlElement Days = toXML.CreateNode("Days", "缴费成功！");
                        itemNode.AppendChild(Days);

                        listNode.AppendChild(itemNode);
                    }
                    // The List is attached to the response only after the loop completes.
                    toXML.SetNodeValue("response", listNode);
                }
                else
                {
                    // The no-rows branch sends ResultCode -1 with its own message. It still emits
                    // one Item with the same seventeen elements and the same fixed text, so the
                    // layout matches success.
                    XmlElement rtnCode = toXML.CreateNode("ResultCode", "-1");
                    toXML.SetNodeValue("response", rtnCode);
                    XmlElement rtnMessage = toXML.CreateNode("ErrorMsg", "查询处方费用明细（医保）失败！");
                    toXML.SetNodeValue("response", rtnMessage);

                    XmlElement listNode = toXML.CreateNode("List", null);



                    XmlElement itemNode = toXML.CreateNode("Item", null);

                    XmlElement RecipeSEQr = toXML.CreateNode("RecipeSEQ", "缴费成功！");
                    itemNode.AppendChild(RecipeSEQr);
                    XmlElement Num = toXML.CreateNode("Num", "缴费成功！");
                    itemNode.AppendChild(Num);
                    XmlElement Code = toXML.CreateNode("Code", "缴费成功！");
                    itemNode.AppendChild(Code);
                    XmlElement Name = toXML.CreateNode("Name", "缴费成功！");
                    itemNode.AppendChild(Name);
                    XmlElement Unit = toXML.CreateNode("Unit", "缴费成功！");
                    itemNode.AppendChild(Unit);
                    XmlElement Spec = toXML.CreateNode("Spec", "缴费成功！");
                    itemNode.AppendChild(Spec);
                    XmlElement Price = toXML.CreateNode("Price", "缴费成功！");
                    itemNode.AppendChild(Price);
                    XmlElement Quantity = toXML.CreateNode("Quantity", "缴费成功！");
                    itemNode.AppendChild(Quantity);
                    XmlElement Cost = toXML.CreateNode("Cost", "缴费成功！");
                    itemNode.AppendChild(Cost);
                    XmlElement deptCode = toXML.CreateNode("deptCode", "缴费成功！");
                    itemNode.AppendChild(deptCode);
                    XmlElement deptName = toXML.CreateNode("deptName", "缴费成功！");
                    itemNode.AppendChild(deptName);
                    XmlElement doctCode = toXML.CreateNode("doctCode", "缴费成功！");
                    itemNode.AppendChild(doctCode);
                    XmlElement doctName = toXML.CreateNode("doctName", "缴费成功！");
                    itemNode.AppendChild(doctName);
                    XmlElement operName = toXML.CreateNode("operName", "缴费成功！");
                    itemNode.AppendChild(operName);
                    XmlElement CenterId = toXML.CreateNode("CenterId", "缴费成功！");
                    itemNode.AppendChild(CenterId);
                    XmlElement Use = toXML.CreateNode("Use", "缴费成功！");
                    itemNode.AppendChild(Use);
                    XmlElement Days = toXML.CreateNode("Days", "缴费成功！");
                    itemNode.AppendChild(Days);

                    listNode.AppendChild(itemNode);

                    toXML.SetNodeValue("response", listNode);
                }
            }
            catch (Exception ex)
            {
                // The catch repeats the no-rows layout, with ErrorMsg carrying the full
                // ex.ToString() text.
                XmlElement rtnCode = toXML.CreateNode("ResultCode", "-1");
                toXML.SetNodeValue("response", rtnCode);
                XmlElement rtnMessage = toXML.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                toXML.SetNodeValue("response", rtnMessage);
                XmlElement listNode = toXML.CreateNode("List", null);
                XmlElement itemNode = toXML.CreateNode("Item", null);

                XmlElement RecipeSEQr = toXML.CreateNode("RecipeSEQ", "缴费成功！");
                itemNode.AppendChild(RecipeSEQr);
                XmlElement Num = toXML.CreateNode("Num", "缴费成功！");
                itemNode.AppendChild(Num);
                XmlElement Code = toXML.CreateNode("Code", "缴费成功！");
                itemNode.AppendChild(Code);
                XmlElement Name = toXML.CreateNode("Name", "缴费成功！");
                itemNode.AppendChild(Name);
                XmlElement Unit = toXML.CreateNode("Unit", "缴费成功！");
                itemNode.AppendChild(Unit);
                XmlElement Spec = toXML.CreateNode("Spec", "缴费成功！");
                itemNode.AppendChild(Spec);
                XmlElement Price = toXML.CreateNode("Price", "缴费成功！");
                itemNode.AppendChild(Price);
                XmlElement Quantity = toXML.CreateNode("Quantity", "缴费成功！");
                itemNode.AppendChild(Quantity);
                XmlElement Cost = toXML.CreateNode("Cost", "缴费成功！");
                itemNode.AppendChild(Cost);
                XmlElement deptCode = toXML.CreateNode("deptCode", "缴费成功！");
                itemNode.AppendChild(deptCode);
                XmlElement deptName = toXML.CreateNode("deptName", "缴费成功！");
                itemNode.AppendChild(deptName);
                XmlElement doctCode = toXML.CreateNode("doctCode", "缴费成功！");
                itemNode.AppendChild(doctCode);
                XmlElement doctName = toXML.CreateNode("doctName", "缴费成功！");
                itemNode.AppendChild(doctName);
                XmlElement operName = toXML.CreateNode("operName", "缴费成功！");
                itemNode.AppendChild(operName);
                XmlElement CenterId = toXML.CreateNode("CenterId", "缴费成功！");
                itemNode.AppendChild(CenterId);
                XmlElement Use = toXML.CreateNode("Use", "缴费成功！");
                itemNode.AppendChild(Use);
                XmlElement Days = toXML.CreateNode("Days", "缴费成功！");
                itemNode.AppendChild(Days);

                listNode.AppendChild(itemNode);


                toXML.SetNodeValue("response", listNode);
            }

            // The log records the method name, the raw request and the serialized response in one
            // line. As elsewhere, it runs after the try/catch.
            AddLog.AddTxt("接口名称：QueryToPayDetailSI" + "入参：" + strXML + "出参：" + toXML.GetXmlString(), "接口出入参", "Log");
            return toXML.GetXmlString();
        }
        #endregion
        #region CW002患者在院信息查询
        /// <summary>
        /// [CW002]患者在院信息查询
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "患者在院信息查询")]
        public string QueryInHospitalPatientInfo(string strXML)
        {
            // The response is created before the try so the catch can fill every field with empty
            // values.
            ToXML toXML = new ToXML();
            toXML.CreatXml();
            try
            {
                ToXML requestXml = new ToXML();
                requestXml.CreatXml(strXML);

                string TransCode = requestXml.GetFirstValue("Request/TransCode");
                // CardNO is compared with pat_master_index.inp_no in the SQL below. CardTypeID is
                // read but not used to choose the column or the table.
                string CardNO = requestXml.GetFirstValue("Request/CardNO");
                string CardTypeID = requestXml.GetFirstValue("Request/CardTypeID");
                string UserID = requestXml.GetFirstValue("Request/UserID");

                //查询信息
                string sql = "                              \r\n" +
                     "                              select *\r\n" +
                     "                                from pat_master_index\r\n" +
                     "                                left join pat_visit\r\n" +       
                     "                                  on (pat_master_index.patient_id =\r\n" +
                     "                                     pat_visit.patient_id)\r\n" +
                     "                                left join dept_dict\r\n" +
                     "                                  on (pat_visit.DEPT_ADMISSION_TO =\r\n" +
                     "                                     dept_dict.dept_code)\r\n" +
                     "                               where pat_master_index.inp_no =\r\n" +
                     "                                     '"+ (CardNO ?? "").Replace("'", "''") + "'  and    DISCHARGE_DATE_TIME      is   null \r\n" +
                     "                               order by VISIT_ID desc";



                // The master index is left-joined to visits and to the admitting department. Only
                // rows whose DISCHARGE_DATE_TIME is null are kept, sorted by VISIT_ID descending.
                // Because of the left join, a patient with no visit row also passes the null test,
                // and the visit and department columns come back empty.
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                // Any matching row leads to the success branch. A null table or zero rows leads to
                // the branch that returns every field empty.
                if (dt != null && dt.Rows.Count > 0)
                { 
                    // Only the first row is used, which is the highest VISIT_ID among undischarged
                    // stays. For example, if visits 2 and 3 are both open, visit 3 is reported.
                    DataRow dr = dt.Rows[0];
                    XmlElement rtnCode = toXML.CreateNode("ResultCode", "0");
                    toXML.SetNodeValue("response", rtnCode);
                    XmlElement rtnMessage = toXML.CreateNode("ErrorMsg", "患者在院信息查询成功！");
                    toXML.SetNodeValue("response", rtnMessage);

                    // InPatientNO joins patient id and visit id with an underscore. PATIENT_ID
                    // "10086" and VISIT_ID "3" give "10086_3".
                    XmlElement InPatientNO = toXML.CreateNode("InPatientNO", dr["PATIENT_ID"].ToString() +"_"+ dr["VISIT_ID"].ToString());
                    toXML.SetNodeValue("response", InPatientNO);

                    XmlElement InPatientID = toXML.CreateNode("InPatientID", dr["PATIENT_ID"].ToString());
                    toXML.SetNodeValue("response", InPatientID);

                    XmlElement PatientName = toXML.CreateNode("PatientName", dr["NAME"].ToString());
                    toXML.SetNodeValue("response", PatientName);

                    XmlElement PatientSexID = toXML.CreateNode("PatientSexID", dr["SEX"].ToString());
                    toXML.SetNodeValue("response", PatientSexID);

                    XmlElement Birthday = toXML.CreateNode("Birthday", dr["DATE_OF_BIRTH"].ToString());
                    toXML.SetNodeValue("response", Birthday);

                    DateTime born;
                    // The age is computed only when the birth date text parses back with
                    // DateTime.TryParse. An empty or unparseable value leaves PatientAge empty
                    // instead of throwing. GetAge receives the parsed date.
                    XmlElement PatientAge = toXML.CreateNode("PatientAge", DateTime.TryParse(dr["DATE_OF_BIRTH"].ToString(), out born) ? GetAge(born).ToString() : "");
                    toXML.SetNodeValue("response", PatientAge);

                    XmlElement InDate = toXML.CreateNode("InDate", dr["ADMISSION_DATE_TIME"].ToString());
                    toXML.SetNodeValue("response", InDate);
                    XmlElement BedNO = toXML.CreateNode("BedNO", dr["BEDNO"].ToString());
                    toXML.SetNodeValue("response", BedNO);
                    XmlElement DepartmentCode = toXML.CreateNode("DepartmentCode", dr["DEPT_ADMISSION_TO"].ToString());
                    toXML.SetNodeValue("response", DepartmentCode);
                    XmlElement DepartmentName = toXML.CreateNode("DepartmentName", dr["DEPT_NAME"].ToString());
                    toXML.SetNodeValue("response", DepartmentName);

                    //计算总费用
                    string sql_sum = "" +
                                  " select   sum(charges) charges   from  inp_bill_detail  where    patient_id='"+dr["PATIENT_ID"].ToString().Replace("'", "''") +"'   and    visit_id='"+ dr["VISIT_ID"].ToString().Replace("'", "''") + "' and     rcpt_no is  null";

                    // The charges of this visit's inp_bill_detail lines that have no rcpt_no yet
                    // are summed. Both ids are quote-doubled before being inserted into the SQL
                    // text.
                    DataTable dt_sum = ToOracle.ExecuteSqlToDT(sql_sum);
                    decimal  dec_sum = 0;
                    // An aggregate without GROUP BY returns one row even when no lines match, with
                    // a NULL sum. That NULL reaches TotalCost as empty text, and the check below
                    // keeps dec_sum at 0.
                    if (dt_sum != null && dt_sum.Rows.Count > 0)
                    { 
                        XmlElement TotalCost = toXML.CreateNode("TotalCost", dt_sum.Rows[0]["charges"].ToString());
                        toXML.SetNodeValue("response", TotalCost);
                         
                        // DBNull.ToString() returns an empty string, so a NULL sum takes this
                        // branch.
                        if (string.IsNullOrWhiteSpace(dt_sum.Rows[0]["charges"].ToString()))
                        {
                            dec_sum = 0;
                        }
                        else
                        {
                            // decimal.Parse uses the current culture. Text it rejects throws into
                            // the catch, which returns ResultCode -1 with the exception text.
                            dec_sum = decimal.Parse(dt_sum.Rows[0]["charges"].ToString());
                        }
                    }
                    else
                    {
                        // This branch runs only when the sum query returns null or no rows. It
                        // sends "0.00" where the NULL-sum case above sends empty text.
                        XmlElement TotalCost = toXML.CreateNode("TotalCost", "0.00");
                        toXML.SetNodeValue("response", TotalCost);
                        dec_sum = 0;
                    }
                    // PubCost is taken from TOTAL_PAYMENTS on the visit row. Paycost and OwnCost
                    // are sent empty on this branch as well as on the others.
                    XmlElement PubCost = toXML.CreateNode("PubCost", dr["TOTAL_PAYMENTS"].ToString());
                    toXML.SetNodeValue("response", PubCost);
                    XmlElement Paycost = toXML.CreateNode("Paycost", "");
                    toXML.SetNodeValue("response", Paycost);
                    XmlElement OwnCost = toXML.CreateNode("OwnCost", "");
                    toXML.SetNodeValue("response", OwnCost);

                    // The amount is summed over prepayment rows of this patient with used_flag '0'
                    // and visit_id greater than 0, across all such visits rather than only the
                    // current one. The CASE turns a NULL sum into 0.
                    string sql_jjzh_price = "select  (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt  where patient_id='" + dr["PATIENT_ID"].ToString().Replace("'", "''") + "'   and used_flag='0' and  visit_id>0 ";
                    DataTable dt_jjzh_price = ToOracle.ExecuteSqlToDT(sql_jjzh_price);
                    bool b_jjzh_price = dt_jjzh_price != null && dt_jjzh_price.Rows.Count > 0;
                    decimal dec_jjzhyue = 0;
                    // Row 0 is read directly. The CASE in the query makes its value 0 rather than
                    // NULL when nothing matches, and the whitespace check still maps empty text to
                    // 0.
                    if (string.IsNullOrWhiteSpace(dt_jjzh_price.Rows[0]["amount"].ToString()))
                    {
                        dec_jjzhyue = 0;
                    }
                    else
                    {
                        dec_jjzhyue = decimal.Parse(dt_jjzh_price.Rows[0]["amount"].ToString());
                    }
                    // PrePayBalance is unused prepayment minus unbilled charges. A prepayment of
                    // 5000 against charges of 1200.50 gives "3799.50". It goes negative when
                    // charges exceed deposits, for example 500 - 800 gives "-300".
                    XmlElement PrePayBalance = toXML.CreateNode("PrePayBalance", (dec_jjzhyue - dec_sum).ToString());
                    toXML.SetNodeValue("response", PrePayBalance);

                    // IDCardNO comes from ID_NO and PactName from CHARGE_TYPE on the visit row.
                    // PactCode is always empty.
                    XmlElement IDCardNO = toXML.CreateNode("IDCardNO", dr["ID_NO"].ToString());
                    toXML.SetNodeValue("response", IDCardNO);
                    XmlElement PactCode = toXML.CreateNode("PactCode", "");
                    toXML.SetNodeValue("response", PactCode);
                    XmlElement PactName = toXML.CreateNode("PactName", dr["CHARGE_TYPE"].ToString());
                    toXML.SetNodeValue("response", PactName);
                    
                }
                else
                {
                    // When no stay is found, ResultCode is -1 and every field element of the
                    // success branch is still emitted, each empty, so callers find the same
                    // element set.
                    XmlElement rtnCode = toXML.CreateNode("ResultCode", "-1");
                    toXML.SetNodeValue("response", rtnCode);
                    XmlElement rtnMessage = toXML.CreateNode("ErrorMsg", "患者在院信息查询失败！");
                    toXML.SetNodeValue("response", rtnMessage);

                    XmlElement InPatientNO = toXML.CreateNode("InPatientNO", "");
                    toXML.SetNodeValue("response", InPatientNO);

                    XmlElement InPatientID = toXML.CreateNode("InPatientID", "");
                    toXML.SetNodeValue("response", InPatientID);

                    XmlElement PatientName = toXML.CreateNode("PatientName", "");
                    toXML.SetNodeValue("response", PatientName);

                    XmlElement PatientSexID = toXML.CreateNode("PatientSexID", "");
                    toXML.SetNodeValue("response", PatientSexID);

                    XmlElement Birthday = toXML.CreateNode("Birthday", "");
                    toXML.SetNodeValue("response", Birthday);

                    XmlElement PatientAge = toXML.CreateNode("PatientAge", "");
                    toXML.SetNodeValue("response", PatientAge);
                    XmlElement InDate = toXML.CreateNode("InDate", "");
                    toXML.SetNodeValue("response", InDate);
                    XmlElement BedNO = toXML.CreateNode("BedNO", "");
                    toXML.SetNodeValue("response", BedNO);
                    XmlElement DepartmentCode = toXML.CreateNode("DepartmentCode", "");
                    toXML.SetNodeValue("response", DepartmentCode);
                    XmlElement DepartmentName = toXML.CreateNode("DepartmentName", "");
                    toXML.SetNodeValue("response", DepartmentName);
                    XmlElement TotalCost = toXML.CreateNode("TotalCost", "");
                    toXML.SetNodeValue("response", TotalCost);
                    XmlElement PubCost = toXML.CreateNode("PubCost", "");
                    toXML.SetNodeValue("response", PubCost);
                    XmlElement Paycost = toXML.CreateNode("Paycost", "");
                    toXML.SetNodeValue("response", Paycost);
                    XmlElement OwnCost = toXML.CreateNode("OwnCost", "");
                    toXML.SetNodeValue("response", OwnCost);
                    XmlElement PrePayBalance = toXML.CreateNode("PrePayBalance", "");
                    toXML.SetNodeValue("response", PrePayBalance);
                    XmlElement IDCardNO = toXML.CreateNode("IDCardNO", "");
                    toXML.SetNodeValue("response", IDCardNO);
                    XmlElement PactCode = toXML.CreateNode("PactCode", "");
                    toXML.SetNodeValue("response", PactCode);
                    XmlElement PactName = toXML.CreateNode("PactName", "");
                    toXML.SetNodeValue("response", PactName);

                }
            }
            catch (Exception ex)
            {
                // The catch emits the same empty field set as the no-rows branch. ErrorMsg holds
                // the full exception text from ex.ToString().
                XmlElement rtnCode = toXML.CreateNode("ResultCode", "-1");
                toXML.SetNodeValue("response", rtnCode);
                XmlElement rtnMessage = toXML.CreateNode("ErrorMsg", "系统错误："+ex.ToString());
                toXML.SetNodeValue("response", rtnMessage);
                XmlElement InPatientNO = toXML.CreateNode("InPatientNO", "");
                toXML.SetNodeValue("response", InPatientNO);

                XmlElement InPatientID = toXML.CreateNode("InPatientID", "");
                toXML.SetNodeValue("response", InPatientID);

                XmlElement PatientName = toXML.CreateNode("PatientName", "");
                toXML.SetNodeValue("response", PatientName);

                XmlElement PatientSexID = toXML.CreateNode("PatientSexID", "");
                toXML.SetNodeValue("response", PatientSexID);

                XmlElement Birthday = toXML.CreateNode("Birthday", "");
                toXML.SetNodeValue("response", Birthday);

                XmlElement PatientAge = toXML.CreateNode("PatientAge", "");
                toXML.SetNodeValue("response", PatientAge);
                XmlElement InDate = toXML.CreateNode("InDate", "");
                toXML.SetNodeValue("response", InDate);
                XmlElement BedNO = toXML.CreateNode("BedNO", "");
                toXML.SetNodeValue("response", BedNO);
                XmlElement DepartmentCode = toXML.CreateNode("DepartmentCode", "");
                toXML.SetNodeValue("response", DepartmentCode);
                XmlElement DepartmentName = toXML.CreateNode("DepartmentName", "");
                toXML.SetNodeValue("response", DepartmentName);
                XmlElement TotalCost = toXML.CreateNode("TotalCost", "");
                toXML.SetNodeValue("response", TotalCost);
                XmlElement PubCost = toXML.CreateNode("PubCost", "");
                toXML.SetNodeValue("response", PubCost);
                XmlElement Paycost = toXML.CreateNode("Paycost", "");
                toXML.SetNodeValue("response", Paycost);
                XmlElement OwnCost = toXML.CreateNode("OwnCost", "");
                toXML.SetNodeValue("response", OwnCost);
                XmlElement PrePayBalance = toXML.CreateNode("PrePayBalance", "");
                toXML.SetNodeValue("response", PrePayBalance);
                XmlElement IDCardNO = toXML.CreateNode("IDCardNO", "");
                toXML.SetNodeValue("response", IDCardNO);
                XmlElement PactCode = toXML.CreateNode("PactCode", "");
                toXML.SetNodeValue("response", PactCode);
                XmlElement PactName = toXML.CreateNode("PactName", "");
                toXML.SetNodeValue("response", PactName);
            }

            // The request and response are logged after the try/catch, so the log entry is written
            // for every branch that returns.
            AddLog.AddTxt("接口名称：QueryInHospitalPatientInfo" + "入参：" + strXML + "出参：" + toXML.GetXmlString(), "接口出入参", "Log");
            return toXML.GetXmlString();
        }
        #endregion

    }
}
