/*
 * Serves self-service outpatient payment web methods that each take a request XML string, read its
 * fields with ToXML, query Oracle through ToOracle and return a response XML string. Every method
 * builds its answer in a fresh ToXML document, writing ResultCode and ErrorMsg first and then the
 * payload, and gives one of three shapes: 0 with data when its query returns rows, -1 with a
 * placeholder when it returns none, and -1 with the exception text when anything throws.
 * QueryToPayDetail lists charge lines for a patient's clinic visit, and QueryPayRecordList lists
 * receipts in a date range with a derived payment type. QueryPrePaymentCost and GetStaffDiscount
 * only check that the database answers and send back empty amounts. The methods use only local
 * objects and share no fields, and all but GetStaffDiscount write the request and response text to
 * the log before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;
using SystemModel.DisposeModel;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace SelfPaying
{
    

    /// <summary>
    /// PortForm 的摘要说明
    /// </summary>
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        ///  查询处方费用明细
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "查询处方费用明细")]
        public string QueryToPayDetail(string strXML)
        {

            // The response document is created before the try so the catch block can still write
            // into it; every path then reaches the shared log call and return at the end.
            ToXML objXml = new ToXML();
            objXml.CreatXml();
            try
            {
                ToXML objInXml = new ToXML();
                objInXml.CreatXml(strXML);
                // Input paths begin with capital Request here, while QueryPrePaymentCost and
                // GetStaffDiscount read lowercase request. Of the fields read, only PatientID and
                // RecipeSEQ feed the queries.
                string strTransCode = objInXml.GetFirstValue("Request/TransCode");
                string strRecipeDate = objInXml.GetFirstValue("Request/RecipeDate");
                string strPatientID = objInXml.GetFirstValue("Request/PatientID");
                string strRecipeSEQ = objInXml.GetFirstValue("Request/RecipeSEQ");
                string strUserID = objInXml.GetFirstValue("Request/UserID");
                
                // Drug lines: clinic_master rows with charge_indicator 0 for this patient and
                // clinic number, joined to outp_presc on visit date and visit number, each tagged
                // SERIAL_FLAG 'A'. Single quotes in the inputs are doubled so they stay inside the
                // SQL literals, and a null input is compared as an empty string. Because the join
                // is a left join, a matching visit with no prescription rows still yields one row
                // whose detail columns are null.
                string strSQlFee = "select PRESC_NO,outp_presc.serial_no serial_no,'A' SERIAL_FLAG,               ITEM_NO,outp_presc.serial_no,\r\n               DRUG_CODE,\r\n               DRUG_NAME,\r\n               UNITS,\r\n               DRUG_SPEC,\r\n               CHARGES,\r\n               AMOUNT,\r\n               AMOUNT,\r\n               CHARGES\r\n           from clinic_master\r\n           left join outp_presc\r\n             on (clinic_master.visit_date = outp_presc.visit_date and\r\n                clinic_master.visit_no = outp_presc.visit_no)\r\n          where charge_indicator = 0\r\n            and patient_id = '" + (strPatientID ?? "").Replace("'", "''") + "'\r\n            and clinic_no = '" + (strRecipeSEQ ?? "").Replace("'", "''") + "'";
                DataTable dtFee = ToOracle.ExecuteSqlToDT(strSQlFee);
                // Treatment lines from outp_treat_rec, tagged 'B', with presc_no fixed at 0 and
                // item columns aliased to DRUG_CODE, DRUG_NAME and DRUG_SPEC, so both result
                // tables expose the same column names and the two loops below can read them the
                // same way.
                string strSQlFeeClinic = "select 0         as presc_no,outp_treat_rec.Serial_No Serial_No,'B' SERIAL_FLAG,               ITEM_NO,outp_treat_rec.serial_no,\r\n               item_code DRUG_CODE,\r\n               item_name DRUG_NAME,\r\n               item_spec DRUG_SPEC,\r\n               UNITS,\r\n               CHARGES,\r\n               AMOUNT,\r\n               AMOUNT,\r\n               CHARGES\r\n          from clinic_master\r\n          left join outp_treat_rec\r\n            on (clinic_master.visit_date = outp_treat_rec.visit_date and\r\n               clinic_master.visit_no = outp_treat_rec.visit_no)\r\n         where charge_indicator = 0\r\n           and patient_id = '" + (strPatientID ?? "").Replace("'", "''") + "'\r\n           and clinic_no = '" + (strRecipeSEQ ?? "").Replace("'", "''") + "'";
                DataTable dtFeeClinic = ToOracle.ExecuteSqlToDT(strSQlFeeClinic);
                // Takes the success branch when either query returns rows. Both loops below read
                // both tables, so if one query returns null while the other has rows, the loop
                // over the null table throws and the catch block writes the response instead.
                if ((dtFee != null && dtFee.Rows.Count > 0) || (dtFeeClinic != null && dtFeeClinic.Rows.Count > 0))
                {

                    XmlElement xmlCode = objXml.CreateNode("ResultCode", "0");
                    objXml.SetNodeValue("response", xmlCode);
                    XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "成功查询处方费用明细！");
                    objXml.SetNodeValue("response", xmlMsg);

                    // One List collects the drug rows first and then the treatment rows.
                    XmlElement xmlList = objXml.CreateNode("List");
                    for (int i = 0; i < dtFee.Rows.Count; i++)
                    {
                        DataRow dr = dtFee.Rows[i];
                        XmlElement xmlListItem = objXml.CreateNode("Item");
                        // ItemID joins flag, serial number and item number with underscores, so
                        // flag A, serial 123 and item 4 give A_123_4; the flag keeps a drug line
                        // and a treatment line with equal numbers distinct. DataRow lookup by name
                        // falls back to a case-insensitive match, so Serial_No finds the SERIAL_NO
                        // column.
                        XmlElement xmlItemID = objXml.CreateNode("ItemID", dr["SERIAL_FLAG"].ToString() + "_"+ dr["Serial_No"].ToString() + "_" + dr["ITEM_NO"].ToString());
                        xmlListItem.AppendChild(xmlItemID);
                        XmlElement xmlPresc_no = objXml.CreateNode("RecipeSEQ", dr["PRESC_NO"].ToString());
                        xmlListItem.AppendChild(xmlPresc_no);
                        XmlElement xmlItem_no = objXml.CreateNode("Num", dr["ITEM_NO"].ToString());
                        xmlListItem.AppendChild(xmlItem_no);
                        XmlElement xmlserial_no = objXml.CreateNode("serial_no", dr["serial_no"].ToString());
                        xmlListItem.AppendChild(xmlserial_no);
                        XmlElement xmlDrug_code = objXml.CreateNode("Code", dr["DRUG_CODE"].ToString());
                        xmlListItem.AppendChild(xmlDrug_code);
                        XmlElement xmlDrug_name = objXml.CreateNode("Name", dr["DRUG_NAME"].ToString());
                        xmlListItem.AppendChild(xmlDrug_name);
                        XmlElement xmlUnits = objXml.CreateNode("Unit", dr["UNITS"].ToString());
                        xmlListItem.AppendChild(xmlUnits);
                        XmlElement xmlDrug_spec = objXml.CreateNode("Spec", dr["DRUG_SPEC"].ToString());
                        xmlListItem.AppendChild(xmlDrug_spec);
                        decimal decPrice = 0;
                        // CHARGES and AMOUNT are parsed back from their text form, so a null
                        // column, such as one from the left-join row with no detail, gives empty
                        // text, throws FormatException and lands in the catch block.
                        decimal decCharges = decimal.Parse(dr["CHARGES"].ToString());
                        decimal decAmount = decimal.Parse(dr["AMOUNT"].ToString());
                        // Unit price is CHARGES divided by AMOUNT, formatted to four decimals:
                        // 12.5 over 4 gives 3.1250. An AMOUNT of 0 makes the decimal division
                        // throw DivideByZeroException, which turns the whole response into the
                        // error form.
                        XmlElement xmlPrice = objXml.CreateNode("Price", (decCharges / decAmount).ToString("0.0000"));
                        xmlListItem.AppendChild(xmlPrice);
                        XmlElement xmlAmount = objXml.CreateNode("Quantity", dr["AMOUNT"].ToString());
                        xmlListItem.AppendChild(xmlAmount);
                        // Cost is CHARGES rounded to two places with halves going away from zero,
                        // so 12.345 becomes 12.35 and -12.345 becomes -12.35. Quantity above is
                        // the raw AMOUNT text, unrounded.
                        XmlElement xmlCharges = objXml.CreateNode("Cost", decimal.Round(decimal.Parse(dr["CHARGES"].ToString()), 2, MidpointRounding.AwayFromZero).ToString());
                        xmlListItem.AppendChild(xmlCharges);
                        XmlElement xmlRemark = objXml.CreateNode("Remark", "");
                        xmlListItem.AppendChild(xmlRemark);
                        xmlList.AppendChild(xmlListItem);
                    }
                     // Treatment rows get exactly the same element layout and the same price and
                     // cost arithmetic as the drug rows, including the throw on a zero AMOUNT.
                     for (int i = 0; i < dtFeeClinic.Rows.Count; i++)
                    {
                        DataRow dr = dtFeeClinic.Rows[i];
                        XmlElement xmlListItem = objXml.CreateNode("Item");
                        XmlElement xmlItemID = objXml.CreateNode("ItemID", dr["SERIAL_FLAG"].ToString() + "_"+ dr["Serial_No"].ToString() + "_" + dr["ITEM_NO"].ToString());
                        xmlListItem.AppendChild(xmlItemID);
                        XmlElement xmlPresc_no = objXml.CreateNode("RecipeSEQ", dr["PRESC_NO"].ToString());
                        xmlListItem.AppendChild(xmlPresc_no);
                        XmlElement xmlItem_no = objXml.CreateNode("Num", dr["ITEM_NO"].ToString());
                        xmlListItem.AppendChild(xmlItem_no);
                        XmlElement xmlserial_no = objXml.CreateNode("serial_no", dr["serial_no"].ToString());
                        xmlListItem.AppendChild(xmlserial_no);
                        XmlElement xmlDrug_code = objXml.CreateNode("Code", dr["DRUG_CODE"].ToString());
                        xmlListItem.AppendChild(xmlDrug_code);
                        XmlElement xmlDrug_name = objXml.CreateNode("Name", dr["DRUG_NAME"].ToString());
                        xmlListItem.AppendChild(xmlDrug_name);
                        XmlElement xmlUnits = objXml.CreateNode("Unit", dr["UNITS"].ToString());
                        xmlListItem.AppendChild(xmlUnits);
                        XmlElement xmlDrug_spec = objXml.CreateNode("Spec", dr["DRUG_SPEC"].ToString());
                        xmlListItem.AppendChild(xmlDrug_spec);
                        decimal decPrice = 0;
                        decimal decCharges = decimal.Parse(dr["CHARGES"].ToString());
                        decimal decAmount = decimal.Parse(dr["AMOUNT"].ToString());
                        XmlElement xmlPrice = objXml.CreateNode("Price", (decCharges / decAmount).ToString("0.0000"));
                        xmlListItem.AppendChild(xmlPrice);
                        XmlElement xmlAmount = objXml.CreateNode("Quantity", dr["AMOUNT"].ToString());
                        xmlListItem.AppendChild(xmlAmount);
                        XmlElement xmlCharges = objXml.CreateNode("Cost", decimal.Round(decimal.Parse(dr["CHARGES"].ToString()), 2, MidpointRounding.AwayFromZero).ToString());
                        xmlListItem.AppendChild(xmlCharges);
                        XmlElement xmlRemark = objXml.CreateNode("Remark", "");
                        xmlListItem.AppendChild(xmlRemark);
                        xmlList.AppendChild(xmlListItem);
                    }




                    // The List is attached only after both loops finish, following ResultCode and
                    // ErrorMsg.
                    objXml.SetNodeValue("response", xmlList);
                }
                else
                {
                    // Neither query returned rows: ResultCode -1 and a single placeholder whose
                    // fields are all empty.
                    XmlElement xmlCode = objXml.CreateNode("ResultCode", "-1");
                    objXml.SetNodeValue("response", xmlCode);
                    XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "查询待缴费挂号列表信息失败！");
                    objXml.SetNodeValue("response", xmlMsg);
                    XmlElement xmlList = objXml.CreateNode("List");
                    // This placeholder is an element named List nested inside List, and it has no
                    // ItemID or serial_no child, unlike the Item elements written on success.
                    XmlElement xmlListItem = objXml.CreateNode("List");
                    XmlElement xmlPresc_no = objXml.CreateNode("RecipeSEQ", "");
                    xmlListItem.AppendChild(xmlPresc_no);
                    XmlElement xmlItem_no = objXml.CreateNode("Num", "");
                    xmlListItem.AppendChild(xmlItem_no);
                    XmlElement xmlDrug_code = objXml.CreateNode("Code", "");
                    xmlListItem.AppendChild(xmlDrug_code);
                    XmlElement xmlDrug_name = objXml.CreateNode("Name", "");
                    xmlListItem.AppendChild(xmlDrug_name);
                    XmlElement xmlUnits = objXml.CreateNode("Unit", "");
                    xmlListItem.AppendChild(xmlUnits);
                    XmlElement xmlDrug_spec = objXml.CreateNode("Spec", "");
                    xmlListItem.AppendChild(xmlDrug_spec);
                    XmlElement xmlPrice = objXml.CreateNode("Price", "");
                    xmlListItem.AppendChild(xmlPrice);
                    XmlElement xmlAmount = objXml.CreateNode("Quantity", "");
                    xmlListItem.AppendChild(xmlAmount);
                    XmlElement xmlCharges = objXml.CreateNode("Cost", "");
                    xmlListItem.AppendChild(xmlCharges);
                    XmlElement xmlRemark = objXml.CreateNode("Remark", "");
                    xmlListItem.AppendChild(xmlRemark);
                    xmlList.AppendChild(xmlListItem);
                    objXml.SetNodeValue("response", xmlList);

                }
            }
            catch (Exception ee)
            {
                // Any exception from the try ends up here, including XML reading, database,
                // parsing or division errors. ErrorMsg carries ee.ToString(), which holds the
                // exception type, message and stack trace, followed by the same empty placeholder
                // as the no-rows branch.
                XmlElement xmlCode = objXml.CreateNode("ResultCode", "-1");
                objXml.SetNodeValue("response", xmlCode);
                XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                objXml.SetNodeValue("response", xmlMsg);
                XmlElement xmlList = objXml.CreateNode("List");
                XmlElement xmlListItem = objXml.CreateNode("List");
                XmlElement xmlPresc_no = objXml.CreateNode("RecipeSEQ", "");
                xmlListItem.AppendChild(xmlPresc_no);
                XmlElement xmlItem_no = objXml.CreateNode("Num", "");
                xmlListItem.AppendChild(xmlItem_no);
                XmlElement xmlDrug_code = objXml.CreateNode("Code", "");
                xmlListItem.AppendChild(xmlDrug_code);
                XmlElement xmlDrug_name = objXml.CreateNode("Name", "");
                xmlListItem.AppendChild(xmlDrug_name);
                XmlElement xmlUnits = objXml.CreateNode("Unit", "");
                xmlListItem.AppendChild(xmlUnits);
                XmlElement xmlDrug_spec = objXml.CreateNode("Spec", "");
                xmlListItem.AppendChild(xmlDrug_spec);
                XmlElement xmlPrice = objXml.CreateNode("Price", "");
                xmlListItem.AppendChild(xmlPrice);
                XmlElement xmlAmount = objXml.CreateNode("Quantity", "");
                xmlListItem.AppendChild(xmlAmount);
                XmlElement xmlCharges = objXml.CreateNode("Cost", "");
                xmlListItem.AppendChild(xmlCharges);
                XmlElement xmlRemark = objXml.CreateNode("Remark", "");
                xmlListItem.AppendChild(xmlRemark);
                xmlList.AppendChild(xmlListItem);
                objXml.SetNodeValue("response", xmlList);
            }
            // This runs on every path because the catch does not rethrow. The entry holds the raw
            // request text and the final response text.
            AddLog.AddTxt("接口名称：QueryToPayDetail入参：" + strXML + "出参：" + objXml.GetXmlString(), "接口出入参", "Log");
            return objXml.GetXmlString();
        }

        /// <summary>
        /// 自助缴费预结算
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "自助缴费预结算（HIS 负责医保预结算）")]
        public string QueryPrePaymentCost(string strXML)
        {
            // Created outside the try so the catch block can still write the failure response into
            // it.
            ToXML objXml = new ToXML();
            objXml.CreatXml();
            try
            {

                ToXML objInXml = new ToXML();
                objInXml.CreatXml(strXML);
                string strTransCode = objInXml.GetFirstValue("request/TransCode");
                string strRegisterNO = objInXml.GetFirstValue("request/RegisterNO");
                string strRecipeSEQ = objInXml.GetFirstValue("request/RecipeSEQ");
                string strUserID = objInXml.GetFirstValue("request/UserID");


                // The only query reads sysdate from dual, which yields exactly one row whenever
                // the database answers. It therefore decides the branch without looking at any
                // request value.
                string strSql = "select  sysdate as systemdate from dual";
                DataTable dtresult = ToOracle.ExecuteSqlToDT(strSql);
                // Every branch writes TotalCost, PubCost, Paycost and OwnCost as empty elements in
                // that order; only ResultCode and ErrorMsg differ between the branches.
                if (dtresult != null && dtresult.Rows.Count > 0)
                {

                    XmlElement xmlCode = objXml.CreateNode("ResultCode", "0");
                    objXml.SetNodeValue("response", xmlCode);
                    XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "自助缴费预结算（HIS 负责医保预结算）成功！");
                    objXml.SetNodeValue("response", xmlMsg);
                    XmlElement xmlTotalCost = objXml.CreateNode("TotalCost", "");
                    objXml.SetNodeValue("response", xmlTotalCost);
                    XmlElement xmPubCost = objXml.CreateNode("PubCost", "");
                    objXml.SetNodeValue("response", xmPubCost);
                    XmlElement xmlPayCost = objXml.CreateNode("Paycost", "");
                    objXml.SetNodeValue("response", xmlPayCost);
                    XmlElement xmlOwnCost = objXml.CreateNode("OwnCost", "");
                    objXml.SetNodeValue("response", xmlOwnCost);

                }
                else
                {
                    // Reached only when ExecuteSqlToDT returns null or a table with no rows.
                    XmlElement xmlCode = objXml.CreateNode("ResultCode", "-1");
                    objXml.SetNodeValue("response", xmlCode);
                    XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "自助缴费预结算（HIS 负责医保预结算）失败！");
                    objXml.SetNodeValue("response", xmlMsg);
                    XmlElement xmlTotalCost = objXml.CreateNode("TotalCost", "");
                    objXml.SetNodeValue("response", xmlTotalCost);
                    XmlElement xmPubCost = objXml.CreateNode("PubCost", "");
                    objXml.SetNodeValue("response", xmPubCost);
                    XmlElement xmlPayCost = objXml.CreateNode("Paycost", "");
                    objXml.SetNodeValue("response", xmlPayCost);
                    XmlElement xmlOwnCost = objXml.CreateNode("OwnCost", "");
                    objXml.SetNodeValue("response", xmlOwnCost);

                }
            }
            catch (Exception ee)
            {
                // An exception from reading the request or from the query lands here. The response
                // gets -1, the full exception text and the same four empty amount elements.
                XmlElement xmlCode = objXml.CreateNode("ResultCode", "-1");
                objXml.SetNodeValue("response", xmlCode);
                XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                objXml.SetNodeValue("response", xmlMsg);
                XmlElement xmlTotalCost = objXml.CreateNode("TotalCost", "");
                objXml.SetNodeValue("response", xmlTotalCost);
                XmlElement xmPubCost = objXml.CreateNode("PubCost", "");
                objXml.SetNodeValue("response", xmPubCost);
                XmlElement xmlPayCost = objXml.CreateNode("Paycost", "");
                objXml.SetNodeValue("response", xmlPayCost);
                XmlElement xmlOwnCost = objXml.CreateNode("OwnCost", "");
                objXml.SetNodeValue("response", xmlOwnCost);
            }
            // Logged on every path, with the raw request and the final response text.
            AddLog.AddTxt("接口名称：QueryPrePaymentCost入参：" + strXML + "出参：" + objXml.GetXmlString(), "接口出入参", "Log");
            return objXml.GetXmlString();
        }


        /// <summary>
        /// 职工折扣计算
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "职工折扣计算")]
        public string GetStaffDiscount(string strXML)
        {

            ToXML objXml = new ToXML();
            objXml.CreatXml();

            try
            {

                ToXML objInXml = new ToXML();
                objInXml.CreatXml(strXML);
                string strTransCode = objInXml.GetFirstValue("request/TransCode");
                string strPatientID = objInXml.GetFirstValue("request/PatientID");
                string strWorkerID = objInXml.GetFirstValue("request/WorkerID");
                string strUserID = objInXml.GetFirstValue("request/UserID");

                //明细处方号列表
                objInXml.GetNodes("request/List");
                // Each List node must carry both RecipeSEQ and Cost attributes. If one is missing,
                // the Attributes indexer returns null, reading .Value throws, and the method
                // answers from the catch block.
                foreach (System.Xml.XmlNode objXmlNode in objInXml.objNodes)
                {
                    string strRecipeSEQ = objXmlNode.Attributes["RecipeSEQ"].Value.ToString();
                    string strCost = objXmlNode.Attributes["Cost"].Value.ToString();
                }

                // This is the same one-row sysdate check as in QueryPrePaymentCost. Since dual
                // returns one row, the loop below writes exactly one Item.
                string strSql = "select  sysdate as systemdate from dual";
                DataTable dtresult = ToOracle.ExecuteSqlToDT(strSql);
                if (dtresult != null && dtresult.Rows.Count > 0)
                {
                    //查询职工折扣计算
                    XmlElement xmlCode = objXml.CreateNode("ResultCode", "0");
                    objXml.SetNodeValue("response", xmlCode);
                    XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "职工折扣计算成功！");
                    objXml.SetNodeValue("response", xmlMsg);

                    XmlElement xmlListLink = objXml.CreateNode("List");
                    for (int i = 0; i < dtresult.Rows.Count; i++)
                    {
                        // Each Item carries RecipeSEQ and Cost as empty child elements.
                        XmlElement xmlItem = objXml.CreateNode("Item", "");
                        XmlElement xmlRecipeSEQ = objXml.CreateNode("RecipeSEQ", "");
                        xmlItem.AppendChild(xmlRecipeSEQ);
                        XmlElement xmlCost = objXml.CreateNode("Cost", "");
                        xmlItem.AppendChild(xmlCost);
                        xmlListLink.AppendChild(xmlItem);
                    }

                    objXml.SetNodeValue("response", xmlListLink);

                }
                else
                {
                    //查询职工折扣计算
                    XmlElement xmlCode = objXml.CreateNode("ResultCode", "-1");
                    // Empty-table branch: ResultCode -1 and one Item with the same shape as on
                    // success.
                    objXml.SetNodeValue("response", xmlCode);
                    XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "职工折扣计算失败！");
                    objXml.SetNodeValue("response", xmlMsg);
                    XmlElement xmlListLink = objXml.CreateNode("List");
                    XmlElement xmlItem = objXml.CreateNode("Item", "");
                    XmlElement xmlRecipeSEQ = objXml.CreateNode("RecipeSEQ", "");
                    xmlItem.AppendChild(xmlRecipeSEQ);
                    XmlElement xmlCost = objXml.CreateNode("Cost", "");
                    xmlItem.AppendChild(xmlCost);
                    xmlListLink.AppendChild(xmlItem);


                    objXml.SetNodeValue("response", xmlListLink);


                }
            }
            catch (Exception ee)
            {

                // The catch writes the exception text and the same single empty Item, so callers
                // see one List layout in all three cases.
                XmlElement xmlCode = objXml.CreateNode("ResultCode", "-1");
                objXml.SetNodeValue("response", xmlCode);
                XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                objXml.SetNodeValue("response", xmlMsg);
                XmlElement xmlListLink = objXml.CreateNode("List");
                XmlElement xmlItem = objXml.CreateNode("Item", "");
                XmlElement xmlRecipeSEQ = objXml.CreateNode("RecipeSEQ", "");
                xmlItem.AppendChild(xmlRecipeSEQ);
                XmlElement xmlCost = objXml.CreateNode("Cost", "");
                xmlItem.AppendChild(xmlCost);
                xmlListLink.AppendChild(xmlItem);
                objXml.SetNodeValue("response", xmlListLink);
            }

            // Returns without a log entry, unlike the other methods here.
            return objXml.GetXmlString();
        }


        /// <summary>
        ///  查询缴费记录列表
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "查询缴费记录列表")]
        public string QueryPayRecordList(string strXML)
        {

            ToXML objXml = new ToXML();
            objXml.CreatXml();
            try
            {
                ToXML objInXml = new ToXML();
                objInXml.CreatXml(strXML);
                string strTransCode = objInXml.GetFirstValue("Request/TransCode");
                string strPatientID = objInXml.GetFirstValue("Request/PatientID");
                string strBeginDate = objInXml.GetFirstValue("Request/BeginDate");
                string strEndDate = objInXml.GetFirstValue("Request/EndDate");
                string strUserID = objInXml.GetFirstValue("Request/UserID");

                // Selects receipts for the patient from outp_rcpt_master whose VISIT_DATE runs
                // from one second past midnight of the begin day to 23:59:59 of the end day.
                // DateTime.Parse throws on a null or unreadable date, which sends the method to
                // the catch block. The dates are written with slashes against a dash mask, and
                // Oracle's TO_DATE accepts differing punctuation between the string and the mask.
                string strSQlFee = "select  * from  outp_rcpt_master  WHERE PATIENT_ID='" + (strPatientID ?? "").Replace("'", "''") + "' AND VISIT_DATE>=TO_DATE('" + DateTime.Parse(strBeginDate).ToString("yyyy/MM/dd 00:00:01") + "','yyyy-mm-dd hh24:mi:ss') \r\n                                  AND VISIT_DATE<= TO_DATE('" + DateTime.Parse(strEndDate).ToString("yyyy/MM/dd 23:59:59") + "', 'yyyy-mm-dd hh24:mi:ss')";
                DataTable dt = ToOracle.ExecuteSqlToDT(strSQlFee);
                if (dt != null && dt.Rows.Count > 0)
                {

                    XmlElement xmlCode = objXml.CreateNode("ResultCode", "0");
                    objXml.SetNodeValue("response", xmlCode);
                    XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "成功查询缴费记录列表！");
                    objXml.SetNodeValue("response", xmlMsg);
                    XmlElement xmlList = objXml.CreateNode("List");
                    // One Item per receipt, in the order the query returns them, since the SQL has
                    // no ORDER BY.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        XmlElement xmlListItem = objXml.CreateNode("Item");
                        // InvoiceNO is RCPT_NO and TotalCost is the TOTAL_COSTS text as stored,
                        // with no rounding.
                        XmlElement xmlInvoiceNO = objXml.CreateNode("InvoiceNO", dr["RCPT_NO"].ToString());
                        xmlListItem.AppendChild(xmlInvoiceNO);
                        XmlElement xmlTotalCost = objXml.CreateNode("TotalCost", dr["TOTAL_COSTS"].ToString());
                        xmlListItem.AppendChild(xmlTotalCost);
                        //获取缴费类型
                        string strPayTypeNameSQL = "SELECT  * FROM  outp_payments_money  WHERE RCPT_NO='" + dr["RCPT_NO"].ToString().Replace("'", "''") + "'  AND  MONEY_TYPE IN ('自现金','自支付宝','自银联卡','自微信') order  by refunded_amount desc";
                        DataTable dtNametype = ToOracle.ExecuteSqlToDT(strPayTypeNameSQL);
                        if (dtNametype != null && dtNametype.Rows.Count > 0)
                        {
                            XmlElement xmlPayTypeName = objXml.CreateNode("PayTypeName", dtNametype.Rows[0]["MONEY_TYPE"].ToString());
                            xmlListItem.AppendChild(xmlPayTypeName);
                        }
                        else
                        {
                            // When no payment row has one of the listed types, the receipt gets
                            // the fixed type 预交金.
                            XmlElement xmlPayTypeName = objXml.CreateNode("PayTypeName", "预交金");
                            xmlListItem.AppendChild(xmlPayTypeName);
                        }
                        // PayDate is the default text of VISIT_DATE, which follows the server's
                        // current culture. PactName comes from CHARGE_TYPE.
                        XmlElement xmlPayDate = objXml.CreateNode("PayDate", dr["VISIT_DATE"].ToString());
                        xmlListItem.AppendChild(xmlPayDate);
                        XmlElement xmlPactName = objXml.CreateNode("PactName", dr["CHARGE_TYPE"].ToString());
                        xmlListItem.AppendChild(xmlPactName);
                        // RegisterNO, DepartmentName and DoctorName are always empty on the
                        // success path.
                        XmlElement xmlRegisterNO = objXml.CreateNode("RegisterNO", "");
                        xmlListItem.AppendChild(xmlRegisterNO);
                        XmlElement xmlDepartmentName = objXml.CreateNode("DepartmentName", "");
                        xmlListItem.AppendChild(xmlDepartmentName);
                        XmlElement xmlDoctorName = objXml.CreateNode("DoctorName", "");
                        xmlListItem.AppendChild(xmlDoctorName);
                        xmlList.AppendChild(xmlListItem);
                    }

                    objXml.SetNodeValue("response", xmlList);

                }
                else
                {
                    // No receipts in the range: ResultCode -1 and one Item whose every field holds
                    // the same fixed text the catch block below uses.
                    XmlElement xmlCode = objXml.CreateNode("ResultCode", "-1");
                    objXml.SetNodeValue("response", xmlCode);
                    XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "查询缴费记录列表失败！");
                    objXml.SetNodeValue("response", xmlMsg);
                    XmlElement xmlList = objXml.CreateNode("List");
                    XmlElement xmlListItem = objXml.CreateNode("Item");
                    XmlElement xmlInvoiceNO = objXml.CreateNode("InvoiceNO", "缴费成功！");
                    xmlListItem.AppendChild(xmlInvoiceNO);
                    XmlElement xmlTotalCost = objXml.CreateNode("TotalCost", "缴费成功！");
                    xmlListItem.AppendChild(xmlTotalCost);
                    XmlElement xmlPayTypeName = objXml.CreateNode("PayTypeName", "缴费成功！");
                    xmlListItem.AppendChild(xmlPayTypeName);
                    XmlElement xmlPayDate = objXml.CreateNode("PayDate", "缴费成功！");
                    xmlListItem.AppendChild(xmlPayDate);
                    XmlElement xmlPactName = objXml.CreateNode("PactName", "缴费成功！");
                    xmlListItem.AppendChild(xmlPactName);
                    XmlElement xmlRegisterNO = objXml.CreateNode("RegisterNO", "缴费成功！");
                    xmlListItem.AppendChild(xmlRegisterNO);
                    XmlElement xmlDepartmentName = objXml.CreateNode("DepartmentName", "缴费成功！");
                    xmlListItem.AppendChild(xmlDepartmentName);
                    XmlElement xmlDoctorName = objXml.CreateNode("DoctorName", "缴费成功！");
                    xmlListItem.AppendChild(xmlDoctorName);
                    xmlList.AppendChild(xmlListItem);
                    objXml.SetNodeValue("response", xmlList);
                }
            }
            catch (Exception ee)
            {
                // Bad dates, failed queries or missing columns land here. ErrorMsg gets the
                // exception text, followed by the same fixed-text Item as the no-rows branch.
                XmlElement xmlCode = objXml.CreateNode("ResultCode", "-1");
                objXml.SetNodeValue("response", xmlCode);
                XmlElement xmlMsg = objXml.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                objXml.SetNodeValue("response", xmlMsg);
                XmlElement xmlList = objXml.CreateNode("List");
                XmlElement xmlListItem = objXml.CreateNode("Item");
                XmlElement xmlInvoiceNO = objXml.CreateNode("InvoiceNO", "缴费成功！");
                xmlListItem.AppendChild(xmlInvoiceNO);
                XmlElement xmlTotalCost = objXml.CreateNode("TotalCost", "缴费成功！");
                xmlListItem.AppendChild(xmlTotalCost);
                XmlElement xmlPayTypeName = objXml.CreateNode("PayTypeName", "缴费成功！");
                xmlListItem.AppendChild(xmlPayTypeName);
                XmlElement xmlPayDate = objXml.CreateNode("PayDate", "缴费成功！");
                xmlListItem.AppendChild(xmlPayDate);
                XmlElement xmlPactName = objXml.CreateNode("PactName", "缴费成功！");
                xmlListItem.AppendChild(xmlPactName);
                XmlElement xmlRegisterNO = objXml.CreateNode("RegisterNO", "缴费成功！");
                xmlListItem.AppendChild(xmlRegisterNO);
                XmlElement xmlDepartmentName = objXml.CreateNode("DepartmentName", "缴费成功！");
                xmlListItem.AppendChild(xmlDepartmentName);
                XmlElement xmlDoctorName = objXml.CreateNode("DoctorName", "缴费成功！");
                xmlListItem.AppendChild(xmlDoctorName);
                xmlList.AppendChild(xmlListItem);
                objXml.SetNodeValue("response", xmlList);

            }
            // Logged on every path, with the raw request and the final response text.
            AddLog.AddTxt("接口名称：QueryPayRecordList入参：" + strXML + "出参：" + objXml.GetXmlString(), "接口出入参", "Log");
            return objXml.GetXmlString();
        }




    }
}
