/*
 * Three web methods of the PortForm service each take a request XML string, read fields from it
 * with ToXML, work against an Oracle database and return a response XML string. Each builds its
 * reply in a fresh ToXML document. The response holds a ResultCode and an ErrorMsg, and the two
 * query methods also add a List of Item elements. The inpatient bill query turns matching
 * INP_BILL_DETAIL rows into items with a computed Price, the print-status method inserts one
 * INP_BILL_DETAIL_PRINT row, and the laboratory method returns items whose fields are all empty.
 * Exceptions, including parse and database errors, are caught and reported as ResultCode -1
 * instead of reaching the caller.
 */
using SystemModel.DisposeModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;

namespace SelfPaying
{
    /// <summary>
    /// PortForm 的摘要说明
    /// </summary>
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns bill detail lines for one inpatient within a date range. The reply always
        /// carries a List with at least one Item: one Item per row on success, or a single Item
        /// with empty fields when nothing matches or an exception occurs, so callers read the same
        /// shape in every case.
        /// </summary>
        [WebMethod(Description = "住院费用信息详细")]
        public string QueryInHospitalPayRecordDetail(string strXML)
        {
            // The response document is created before the try block so that the catch block can
            // still write its error nodes into it.
            ToXML tx = new SystemModel.DisposeModel.ToXML();
            tx.CreatXml();
            try
            {
                ToXML c_ToXML = new ToXML();
                c_ToXML.CreatXml(strXML);
                string TransCode = c_ToXML.GetFirstValue("Request/TransCode");
                // InPatientNO and InPatientID are both read from Request/InPatientID; only
                // InPatientNO reaches the SQL.
                string InPatientNO = c_ToXML.GetFirstValue("Request/InPatientID");
                string InPatientID = c_ToXML.GetFirstValue("Request/InPatientID");
                string BeginDate = c_ToXML.GetFirstValue("Request/BeginDate");
                string EndDate = c_ToXML.GetFirstValue("Request/EndDate");
                string UserID = c_ToXML.GetFirstValue("Request/UserID");

                // Joins visits to bill lines for the patient whose inp_no matches, keeping visits
                // with a null DISCHARGE_DATE_TIME and ordering by billing time. Because the WHERE
                // clause tests b.billing_date_time, visits with no bill lines in range drop out
                // despite the left join. Quotes in the number are doubled so it stays inside the
                // literal. The dates keep only their day part, so the window runs from 00:00:01 on
                // the begin day to 23:59:59 on the end day. A null or unparseable date makes
                // DateTime.Parse throw, and so does Oracle when the subquery returns several
                // patients, so both end in the catch block.
                string strSql = @"select *
               from pat_visit a
               left join INP_BILL_DETAIL b
                 on (a.PATIENT_ID = b.PATIENT_ID and
                    a.visit_id = b.visit_id)
              where DISCHARGE_DATE_TIME is null
                and a.PATIENT_ID =
                    (select patient_id
                       from pat_master_index
                      where inp_no = '" + (InPatientNO ?? "").Replace("'", "''") + @"')
                and b.billing_date_time >=
                    to_date('" + DateTime.Parse(BeginDate).ToString("yyyy/MM/dd 00:00:01") + @"', 'yyyy/MM/dd hh24:mi:ss')
                and b.billing_date_time <=
                    to_date('" + DateTime.Parse(EndDate).ToString("yyyy/MM/dd 23:59:59") + @"', 'yyyy/MM/dd hh24:mi:ss') ORDER BY billing_date_time ";
                DataTable reDT = ToOracle.ExecuteSqlToDT(strSql);
                // A null table and an empty one both take the failure branch, so an empty date
                // range is reported with the same ResultCode -1 as a failed query.
                if (reDT != null && reDT.Rows.Count > 0)
                {
                    XmlElement Result = tx.CreateNode("ResultCode", "0");
                    tx.SetNodeValue("response", Result);
                    XmlElement Message = tx.CreateNode("ErrorMsg", "住院费用信息详细查询成功!");
                    tx.SetNodeValue("response", Message);
                    XmlElement List = tx.CreateNode("List", null);
                    // Each row becomes one Item, and most fields are copied with ToString, so
                    // database nulls come out as empty text.
                    for (int N = 0; N < reDT.Rows.Count; N++)
                    {
                        DataRow row = reDT.Rows[N];
                        XmlElement item = tx.CreateNode("Item", null);

                        XmlElement ItemType = tx.CreateNode("ItemType", row["CLASS_ON_INP_RCPT"].ToString());
                        item.AppendChild(ItemType);
                        XmlElement ItemCode = tx.CreateNode("ItemCode", row["ITEM_CODE"].ToString());
                        item.AppendChild(ItemCode);
                        XmlElement ItemName = tx.CreateNode("ItemName", row["ITEM_NAME"].ToString());
                        item.AppendChild(ItemName);
                        XmlElement Specification = tx.CreateNode("Specification", row["ITEM_SPEC"].ToString());
                        item.AppendChild(Specification);
                        XmlElement Unit = tx.CreateNode("Unit", row["UNITS"].ToString());
                        item.AppendChild(Unit);
                        XmlElement Quantity = tx.CreateNode("Quantity", row["AMOUNT"].ToString());
                        item.AppendChild(Quantity);
                        // Price is ITEM_PRICE multiplied by PRICE_QUOTIETY when that coefficient
                        // is a positive number, e.g. 12.50 × 0.8 gives 10.000. A zero, negative or
                        // empty coefficient leaves ITEM_PRICE unchanged. The null test alone would
                        // not catch database nulls, because the indexer returns DBNull; the length
                        // check catches them, because DBNull prints as empty text.
                        if (row["PRICE_QUOTIETY"] != null && row["PRICE_QUOTIETY"].ToString().Length > 0)
                        {
                            // A coefficient or ITEM_PRICE that is not a decimal number makes
                            // decimal.Parse throw, which turns the whole reply into the error
                            // response instead of skipping the row.
                            if (decimal.Parse(row["PRICE_QUOTIETY"].ToString()) > 0)
                            {
                                XmlElement Price = tx.CreateNode("Price", (decimal.Parse(row["ITEM_PRICE"].ToString()) * decimal.Parse(row["PRICE_QUOTIETY"].ToString())).ToString());
                                item.AppendChild(Price);
                            }
                            else
                            {
                                XmlElement Price = tx.CreateNode("Price", (decimal.Parse(row["ITEM_PRICE"].ToString())).ToString());
                                item.AppendChild(Price);
                            }
                        }
                        else
                        {
                            // This path also parses ITEM_PRICE, so an empty price throws here too.
                            XmlElement Price = tx.CreateNode("Price", (decimal.Parse(row["ITEM_PRICE"].ToString())).ToString());
                            item.AppendChild(Price);
                        }
                        // TotalCost and PubCost both carry CHARGES; PactCode, PactName, Paycost,
                        // OwnCost and FeeType are always sent empty.
                        XmlElement TotalCost = tx.CreateNode("TotalCost", row["CHARGES"].ToString());
                        item.AppendChild(TotalCost);
                        // The outgoing number joins PATIENT_ID and VISIT_ID with an underscore,
                        // e.g. patient 123 on visit 2 gives 123_2.
                        XmlElement InPatientNO2 = tx.CreateNode("InPatientNO", row["PATIENT_ID"].ToString() + "_" + row["VISIT_ID"].ToString());
                        item.AppendChild(InPatientNO2);
                        XmlElement PactCode = tx.CreateNode("PactCode", "");
                        item.AppendChild(PactCode);
                        XmlElement PactName = tx.CreateNode("PactName", "");
                        item.AppendChild(PactName);
                        // The billing time is written with the column value's own ToString, so a
                        // DateTime value comes out in the server's current culture format.
                        XmlElement FeeDate = tx.CreateNode("FeeDate", row["BILLING_DATE_TIME"].ToString());
                        item.AppendChild(FeeDate);
                        XmlElement PubCost = tx.CreateNode("PubCost", row["CHARGES"].ToString());
                        item.AppendChild(PubCost);
                        XmlElement Paycost = tx.CreateNode("Paycost", "");
                        item.AppendChild(Paycost);
                        XmlElement OwnCost = tx.CreateNode("OwnCost", "");
                        item.AppendChild(OwnCost);
                        XmlElement FeeType = tx.CreateNode("FeeType", "");
                        item.AppendChild(FeeType);
                        List.AppendChild(item);
                    }
                    // The List is attached only after every row has been appended, and it follows
                    // ResultCode and ErrorMsg in call order.
                    tx.SetNodeValue("response", List);
                }
                else
                {
                    // The failure reply sends one placeholder Item whose fields are all empty, so
                    // its structure matches the success case.
                    XmlElement Result = tx.CreateNode("ResultCode", "-1");
                    tx.SetNodeValue("response", Result);
                    XmlElement Message = tx.CreateNode("ErrorMsg", "住院费用信息详细查询失败！");
                    tx.SetNodeValue("response", Message);
                    XmlElement List = tx.CreateNode("List", null);
                    XmlElement item = tx.CreateNode("Item", null);
                    XmlElement ItemType = tx.CreateNode("ItemType", "");
                    item.AppendChild(ItemType);
                    XmlElement ItemCode = tx.CreateNode("ItemCode", "");
                    item.AppendChild(ItemCode);
                    XmlElement ItemName = tx.CreateNode("ItemName", "");
                    item.AppendChild(ItemName);
                    XmlElement Specification = tx.CreateNode("Specification", "");
                    item.AppendChild(Specification);
                    XmlElement Unit = tx.CreateNode("Unit", "");
                    item.AppendChild(Unit);
                    XmlElement Quantity = tx.CreateNode("Quantity", "");
                    item.AppendChild(Quantity);
                    XmlElement Price = tx.CreateNode("Price", "");
                    item.AppendChild(Price);
                    XmlElement TotalCost = tx.CreateNode("TotalCost", "");
                    item.AppendChild(TotalCost);
                    XmlElement InPatientNO2 = tx.CreateNode("InPatientNO", "");
                    item.AppendChild(InPatientNO2);
                    XmlElement PactCode = tx.CreateNode("PactCode", "");
                    item.AppendChild(PactCode);
                    XmlElement PactName = tx.CreateNode("PactName", "");
                    item.AppendChild(PactName);
                    XmlElement FeeDate = tx.CreateNode("FeeDate", "");
                    item.AppendChild(FeeDate);
                    XmlElement PubCost = tx.CreateNode("PubCost", "");
                    item.AppendChild(PubCost);
                    XmlElement Paycost = tx.CreateNode("Paycost", "");
                    item.AppendChild(Paycost);
                    XmlElement OwnCost = tx.CreateNode("OwnCost", "");
                    item.AppendChild(OwnCost);
                    XmlElement FeeType = tx.CreateNode("FeeType", "");
                    item.AppendChild(FeeType);
                    List.AppendChild(item);
                    tx.SetNodeValue("response", List);
                }
            }
            catch (Exception ex)
            {
                // ErrorMsg receives ex.ToString(), which includes the exception type and stack
                // trace, not only the message; the placeholder Item repeats the empty-result
                // shape.
                XmlElement Result = tx.CreateNode("ResultCode", "-1");
                tx.SetNodeValue("response", Result);
                XmlElement Message = tx.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                tx.SetNodeValue("response", Message);
                XmlElement List = tx.CreateNode("List", null);
                XmlElement item = tx.CreateNode("Item", null);
                XmlElement ItemType = tx.CreateNode("ItemType", "");
                item.AppendChild(ItemType);
                XmlElement ItemCode = tx.CreateNode("ItemCode", "");
                item.AppendChild(ItemCode);
                XmlElement ItemName = tx.CreateNode("ItemName", "");
                item.AppendChild(ItemName);
                XmlElement Specification = tx.CreateNode("Specification", "");
                item.AppendChild(Specification);
                XmlElement Unit = tx.CreateNode("Unit", "");
                item.AppendChild(Unit);
                XmlElement Quantity = tx.CreateNode("Quantity", "");
                item.AppendChild(Quantity);
                XmlElement Price = tx.CreateNode("Price", "");
                item.AppendChild(Price);
                XmlElement TotalCost = tx.CreateNode("TotalCost", "");
                item.AppendChild(TotalCost);
                XmlElement InPatientNO2 = tx.CreateNode("InPatientNO", "");
                item.AppendChild(InPatientNO2);
                XmlElement PactCode = tx.CreateNode("PactCode", "");
                item.AppendChild(PactCode);
                XmlElement PactName = tx.CreateNode("PactName", "");
                item.AppendChild(PactName);
                XmlElement FeeDate = tx.CreateNode("FeeDate", "");
                item.AppendChild(FeeDate);
                XmlElement PubCost = tx.CreateNode("PubCost", "");
                item.AppendChild(PubCost);
                XmlElement Paycost = tx.CreateNode("Paycost", "");
                item.AppendChild(Paycost);
                XmlElement OwnCost = tx.CreateNode("OwnCost", "");
                item.AppendChild(OwnCost);
                XmlElement FeeType = tx.CreateNode("FeeType", "");
                item.AppendChild(FeeType);
                List.AppendChild(item);
                tx.SetNodeValue("response", List);
            }
            // Input and output are logged only after the reply is complete, so the log holds
            // exactly what the caller receives. Only this method writes such a log.
            AddLog.AddTxt("接口名称：QueryInHospitalPayRecordDetail入参：" + strXML + "出参：" + tx.GetXmlString(), "接口出入参", "Log");
            return tx.GetXmlString();
        }

        /// <summary>
        /// Records a bill list print by inserting one row into INP_BILL_DETAIL_PRINT; no existing
        /// row is changed. The reply holds only ResultCode and ErrorMsg, with no List.
        /// </summary>
        [WebMethod(Description = "更新住院清单打印状态")]
        public string UpdateInHospitaPayRecordlPrintStatus(string strXML)
        {
            ToXML tx = new SystemModel.DisposeModel.ToXML();
            tx.CreatXml();
            try
            {
                ToXML c_ToXML = new ToXML();
                c_ToXML.CreatXml(strXML);
                string TransCode = c_ToXML.GetFirstValue("Request/TransCode");
                string FeeDate = c_ToXML.GetFirstValue("Request/FeeDate");
                string InPatientID = c_ToXML.GetFirstValue("Request/InPatientID");
                string UserID = c_ToXML.GetFirstValue("Request/UserID");

                //业务处理
                ToOraclSql toSql = new ToOraclSql();
                toSql.SetTableName("INP_BILL_DETAIL_PRINT");
                // The row key is the current local time down to a ten-thousandth of a second,
                // giving an 18-digit string.
                toSql.SetInsert("IBDP_ID", DateTime.Now.ToString("yyyyMMddHHmmssffff"), "0");
                // PATIENT_ID is given as subquery text rather than a value, passed with flag "2"
                // where the other columns use "0" or "1". The inp_no literal has its single quotes
                // doubled.
                toSql.SetInsert("PATIENT_ID", @"(select patient_id
                                              from pat_master_index
                                             where inp_no = '" + (InPatientID ?? "").Replace("'", "''") + @"')", "2");
                // Only the date part of FeeDate is stored, as yyyy-MM-dd. A null or unparseable
                // FeeDate throws and ends in the catch block, before any insert.
                toSql.SetInsert("BILLING_DATE_TIME", DateTime.Parse(FeeDate).ToString("yyyy-MM-dd"), "0");
                toSql.SetInsert("IBDP_PRINT", UserID, "1");
                ToOracle.InitDB();
                ToOracleObj oracleObj = new ToOracleObj();
                oracleObj.InitDB();
                //获取执行结果
                int result = oracleObj.ExecuteSqlIn(toSql.GetInsert());
                // The connection is closed before the result is inspected, because only the saved
                // integer is needed afterwards.
                oracleObj.CloseDB();
                if (result >= 0)
                {
                    XmlElement Result = tx.CreateNode("ResultCode", "0");
                    tx.SetNodeValue("response", Result);
                    XmlElement Message = tx.CreateNode("ErrorMsg", "成功更新住院清单打印状态!");
                    tx.SetNodeValue("response", Message);
                }
                else
                {
                    XmlElement Result = tx.CreateNode("ResultCode", "-1");
                    tx.SetNodeValue("response", Result);
                    XmlElement Message = tx.CreateNode("ErrorMsg", "更新住院清单打印状态失败!");
                    tx.SetNodeValue("response", Message);
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing, SQL building or execution gives ResultCode -1 with
                // the exception text.
                XmlElement Result = tx.CreateNode("ResultCode", "-1");
                tx.SetNodeValue("response", Result);
                XmlElement Message = tx.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                tx.SetNodeValue("response", Message);
            }
            return tx.GetXmlString();
        }

        /// <summary>
        /// Returns a report list for a patient. None of the request fields reaches the query, which
        /// only reads the database time from dual.
        /// </summary>
        [WebMethod(Description = "查询患者未打印的检验报告列表（his 提取数据）")]
        public string QueryLaboratoryRecordList(string strXML)
        {
            ToXML tx = new SystemModel.DisposeModel.ToXML();
            tx.CreatXml();
            try
            {
                ToXML c_ToXML = new ToXML();
                c_ToXML.CreatXml(strXML);
                // These paths begin with lowercase request, unlike the Request paths read by the
                // other two methods.
                string TransCode = c_ToXML.GetFirstValue("request/TransCode");
                string CardTypeID = c_ToXML.GetFirstValue("request/CardTypeID");
                string CardNO = c_ToXML.GetFirstValue("request/CardNO");
                string PatientID = c_ToXML.GetFirstValue("request/PatientID");
                string UserID = c_ToXML.GetFirstValue("request/UserID");

                string strSql = @"select  sysdate as systemdate from dual";
                // Oracle's dual table has one row, so this query yields a single row when it
                // succeeds.
                DataTable reDT = ToOracle.ExecuteSqlToDT(strSql);
                if (reDT != null && reDT.Rows.Count > 0)
                {
                    XmlElement Result = tx.CreateNode("ResultCode", "0");
                    tx.SetNodeValue("response", Result);
                    XmlElement Message = tx.CreateNode("ErrorMsg", "成功查询患者未打印的检验报告列表（his 提取数据）!");
                    tx.SetNodeValue("response", Message);
                    XmlElement List = tx.CreateNode("List", null);
                    // Items take nothing from the row: every field, including ReportType whose
                    // comment lists codes 1 and 2, is sent empty.
                    for (int N = 0; N < reDT.Rows.Count; N++)
                    {
                        XmlElement item = tx.CreateNode("Item", null);
                        XmlElement ReportID = tx.CreateNode("ReportID", "");//报告单号
                        item.AppendChild(ReportID);
                        XmlElement ReportDate = tx.CreateNode("ReportDate", "");//报告日期
                        item.AppendChild(ReportDate);
                        XmlElement ReportType = tx.CreateNode("ReportType", "");//报告类型( 1-门诊 2-住院) 
                        item.AppendChild(ReportType);
                        XmlElement ReportClass = tx.CreateNode("ReportClass", "");
                        item.AppendChild(ReportClass);
                        XmlElement ReportPrint = tx.CreateNode("ReportPrint", "");
                        item.AppendChild(ReportPrint);
                        List.AppendChild(item);
                    }
                    tx.SetNodeValue("response", List);
                }
                else
                {
                    // Like the bill query, the failure reply still sends one empty Item so the
                    // List is never missing.
                    XmlElement Result = tx.CreateNode("ResultCode", "-1");
                    tx.SetNodeValue("response", Result);
                    XmlElement Message = tx.CreateNode("ErrorMsg", "查询患者未打印的检验报告列表（his 提取数据）失败！");
                    tx.SetNodeValue("response", Message);
                    XmlElement List = tx.CreateNode("List", null);
                    XmlElement item = tx.CreateNode("Item", null);
                    XmlElement ReportID = tx.CreateNode("ReportID", "");//报告单号
                    item.AppendChild(ReportID);
                    XmlElement ReportDate = tx.CreateNode("ReportDate", "");//报告日期
                    item.AppendChild(ReportDate);
                    XmlElement ReportType = tx.CreateNode("ReportType", "");//报告类型( 1-门诊 2-住院) 
                    item.AppendChild(ReportType);
                    XmlElement ReportClass = tx.CreateNode("ReportClass", "");
                    item.AppendChild(ReportClass);
                    XmlElement ReportPrint = tx.CreateNode("ReportPrint", "");
                    item.AppendChild(ReportPrint);
                    List.AppendChild(item);
                    tx.SetNodeValue("response", List);
                }
            }
            catch (Exception ex)
            {
                // The exception text goes into ErrorMsg, and the same single empty Item is added
                // to keep the reply shape.
                XmlElement Result = tx.CreateNode("ResultCode", "-1");
                tx.SetNodeValue("response", Result);
                XmlElement Message = tx.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                tx.SetNodeValue("response", Message);
                XmlElement List = tx.CreateNode("List", null);
                XmlElement item = tx.CreateNode("Item", null);
                XmlElement ReportID = tx.CreateNode("ReportID", "");//报告单号
                item.AppendChild(ReportID);
                XmlElement ReportDate = tx.CreateNode("ReportDate", "");//报告日期
                item.AppendChild(ReportDate);
                XmlElement ReportType = tx.CreateNode("ReportType", "");//报告类型( 1-门诊 2-住院) 
                item.AppendChild(ReportType);
                XmlElement ReportClass = tx.CreateNode("ReportClass", "");
                item.AppendChild(ReportClass);
                XmlElement ReportPrint = tx.CreateNode("ReportPrint", "");
                item.AppendChild(ReportPrint);
                List.AppendChild(item);
                tx.SetNodeValue("response", List);
            }
            return tx.GetXmlString();
        }
    }
}
