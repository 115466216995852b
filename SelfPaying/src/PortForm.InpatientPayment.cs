/*
 * Exposes inpatient deposit and billing operations as ASMX web methods on the PortForm service,
 * each taking a request XML string and returning a response XML string built on a `response`
 * element. Every method parses the request with DisposeModel.ToXML and queries Oracle through
 * DisposeModel.ToOracle. It then appends ResultCode, ErrorMsg and method-specific fields, with `0`
 * for success and `-1` for failure or any caught exception. The deposit top-up is the only method
 * that writes: it gathers INSERT statements for prepayment_rcpt and runs them in one ExecuteSqlIn
 * call through a ToOracleObj connection. Most methods log the request and response text before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using System.Xml;

using System.Data;
using System.Data.OracleClient;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using SystemModel.DisposeModel;
using DisposeModel = SystemModel.DisposeModel;




namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {

        #region 住院押金接口

        
        #region 住院押金充值
        
        /// <summary>
        /// 住院押金充值
        /// </summary>
        /// <param name="strXML">入口字符串xml</param>
        /// <returns></returns>
        [WebMethod(Description = "住院押金充值")]
        public string DoPrePayInHospital(string strXML)
        {
            // The response document is created before the try block, so the catch path can still
            // append error fields to it and the method always returns XML rather than throwing.
            DisposeModel.ToXML xmlBack = new DisposeModel.ToXML();
            xmlBack.CreatXml();
            try
            {
                //解析传入的XML               
                DisposeModel.ToXML xmlRequest = new DisposeModel.ToXML();
                // A malformed request makes parsing fail inside the try, which ends in the `系统错误`
                // response carrying the exception text.
                xmlRequest.CreatXml(strXML);


                //结点信息
                var TransCode = xmlRequest.GetFirstValue("Request/TransCode");//交易码
                // Request fields are read by path under `Request/`. Of these, InPatientID, Amount,
                // PayTypeID and UserID feed the SQL below; TransCode, InPatientName, OperatorNO,
                // OperDate and TranNO are read but not used later in this method.
                var InPatientID = xmlRequest.GetFirstValue("Request/InPatientID");//住院号
                var InPatientName = xmlRequest.GetFirstValue("Request/InPatientName");//患者姓名
                var OperatorNO = xmlRequest.GetFirstValue("Request/OperatorNO");//操作员
                var OperDate = xmlRequest.GetFirstValue("Request/OperDate");//操作时间
                var TranNO = xmlRequest.GetFirstValue("Request/TranNO");//交易号

                // UserID, not OperatorNO, is the value stored in OPERATOR_NO of each inserted
                // deposit row.
                var UserID = xmlRequest.GetFirstValue("Request/UserID");//操作（充值）终端ID


                // Holds the visit id of the visit that received a row; it is assigned inside the
                // loop and not read afterwards.
                var VisitID = "";

                //支付明细
                xmlRequest.GetNodes("Request/List");
                // Collects one INSERT per accepted pay item; these run together in a single
                // ExecuteSqlIn call after the loop, so nothing is written unless every item found
                // a current visit.
                List<string> listSql = new List<string>();
                // Holds the receipt number returned as TranSerialNO; each loop pass overwrites it,
                // so with several items the response carries the last one generated.
                string rstransno = "";

                // payway and paywaynum are declared outside the item loop. An item with no
                // PayTypeID, or with a code outside 0–7, keeps the label set by the previous item,
                // or `自微信` for the first item.
                string payway = "自微信";
                string paywaynum = "0";

                // Walks the children of the first node matched by `Request/List`; each child is
                // one payment item whose own children carry Amount, PayTypeID and other fields.
                foreach (XmlNode PayMode in xmlRequest.objNodes[0].ChildNodes)
                {
                    var PayTypeID = "";//交易类型
                    var Amount = "";//交易金额
                    foreach (XmlNode item in PayMode.ChildNodes)
                    {

                        // Each field's text comes from InnerXml; if reading it throws, the field
                        // is treated as empty rather than failing the whole request.
                        string one = "";
                        try
                        {
                            one = item.InnerXml.ToString();
                        }
                        catch (Exception)
                        {
                            one = "";
                        }

                        // Only Amount and PayTypeID are used. OpenBank, OpenAccount, POSTransNO
                        // and any other element names are read and ignored.
                        switch (item.Name)
                        {
                            case "Amount":
                                Amount = one;//交易金额
                                break;
                            case "PayTypeID":
                                PayTypeID = one;//交易类型
                                if (item.Name == "PayTypeID")
                                {
                                    paywaynum = one;
                                    // Maps the numeric pay type code to the PAY_WAY text stored in
                                    // the receipt. For example, PayTypeID `6` stores `自支付宝`.
                                    switch (one)
                                    {
                                        case "0":
                                            payway = "自现金";
                                            break;
                                        case "1":
                                            payway = "自银行卡";
                                            break;
                                        case "2":
                                            payway = "自预交金";
                                            break;
                                        case "3":
                                            payway = "自消费卡";
                                            break;
                                        case "4":
                                            payway = "自三方";
                                            break;
                                        case "5":
                                            payway = "自医保";
                                            break;
                                        case "6":
                                            payway = "自支付宝";
                                            break;
                                        case "7":
                                            payway = "自微信";
                                            break;

                                    }
                                }
                                break;
                            case "OpenBank":

                                break;
                            case "OpenAccount":

                                break;
                            case "POSTransNO":

                                break;
                            default:


                                break;
                        }
                    }

                    //插入数据
                    string sql = "SELECT  SEQ_RCPT_ZZJ.NEXTVAL rmnu from dual";
                    // Draws a new value from sequence SEQ_RCPT_ZZJ for every pay item, including
                    // items later skipped for a zero amount, so sequence values can be consumed
                    // without producing a receipt.
                    DataTable dtmnu = DisposeModel.ToOracle.ExecuteSqlToDT(sql);

                    //病人ID   住院号查询  成功条件
                    string sqlvisitid = @"select * from  pat_master_index  left join  pat_visit  
                                            on (pat_master_index.patient_id=pat_visit.patient_id)  where  pat_master_index.inp_no='" + EscapeSqlLiteral(InPatientID) + @"'   and    DISCHARGE_DATE_TIME      is   null order by  VISIT_ID  desc ";

                    // Finds the patient's visits by inpatient number, keeping only rows whose
                    // discharge time is null and ordering by VISIT_ID descending, so row 0 is the
                    // highest-numbered open visit.
                    DataTable dtvisitid = DisposeModel.ToOracle.ExecuteSqlToDT(sqlvisitid);



                    //住院号存在
                    if (dtvisitid != null && dtvisitid.Rows.Count > 0)
                    {
                        //新押金表  添加

                        var sql1 = new ToOraclSql();
                        // Builds the INSERT for prepayment_rcpt column by column. Values passed
                        // with `2` here are SQL expressions (a subquery, SYSDATE), while text
                        // values such as the amount and pay way use `0`.
                        sql1.SetTableName("prepayment_rcpt");
                        // PATIENT_ID is resolved by a subquery on inp_no inside the INSERT itself,
                        // not taken from the visit lookup row. InPatientID goes through
                        // EscapeSqlLiteral before being spliced into the SQL text.
                        sql1.SetInsert("PATIENT_ID", @"(select PATIENT_ID from  pat_master_index   where  inp_no='" + EscapeSqlLiteral(InPatientID) + @"')", "2");



                        // The receipt number is `ZA` followed by SystemGetID.Get36Coding of the
                        // sequence value with argument 6. It is computed again for RCPT_NO on the
                        // next line from the same row, so the returned TranSerialNO and the stored
                        // RCPT_NO match.
                        rstransno = "ZA" + SystemGetID.Get36Coding(dtmnu.Rows[0]["rmnu"].ToString(), 6);

                        sql1.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(dtmnu.Rows[0]["rmnu"].ToString(), 6), "0");
                        sql1.SetInsert("AMOUNT", Amount, "0");
                        sql1.SetInsert("PAY_WAY", payway, "0");

                        sql1.SetInsert("TRANSACT_TYPE", "交款", "0");

                        // TRANSACT_DATE takes the database server's SYSDATE; the request's
                        // OperDate is not used.
                        sql1.SetInsert("TRANSACT_DATE", "SYSDATE", "2");

                        sql1.SetInsert("OPERATOR_NO", UserID, "0");
                        // VISIT_ID comes from row 0 of the visit lookup, which is the latest open
                        // visit.
                        sql1.SetInsert("VISIT_ID", dtvisitid.Rows[0]["VISIT_ID"].ToString(), "0");
                        VisitID = dtvisitid.Rows[0]["VISIT_ID"].ToString();
                        // USED_FLAG `0` marks the deposit as unused; the balance query and the
                        // detail query below count only rows with used_flag '0'.
                        sql1.SetInsert("USED_FLAG", "0", "1");



                        // Only positive amounts produce an INSERT. An empty Amount is skipped
                        // without parsing, a zero or negative one is skipped after parsing, and
                        // non-numeric text makes decimal.Parse throw into the outer catch.
                        if (Amount.Length > 0 && decimal.Parse(Amount) > 0)
                        {
                            listSql.Add(sql1.GetInsert());
                        }

                  

                    }
                    else
                    {
                        // No open visit for this inpatient number ends the request at once with
                        // `-1` and empty TranSerialNO and InBalance. Any INSERTs built for earlier
                        // items are dropped unexecuted.
                        XmlElement b1 = xmlBack.CreateNode("ResultCode", "-1");
                        xmlBack.SetNodeValue("response", b1);

                        XmlElement b2 = xmlBack.CreateNode("ErrorMsg", "住院押金充值失败[该患者出院或根据住院号未找到有效数据]！");
                        xmlBack.SetNodeValue("response", b2);

                        XmlElement b3 = xmlBack.CreateNode("TranSerialNO", "");
                        xmlBack.SetNodeValue("response", b3);

                        XmlElement b4 = xmlBack.CreateNode("InBalance", "");
                        xmlBack.SetNodeValue("response", b4);



                        // The early return skips the shared logging at the end of the method, so
                        // the request and response are logged here as well.
                        DisposeModel.AddLog.AddTxt("接口名称：DoPrePayInHospital入参：" + strXML + "出参：" + xmlBack.GetXmlString(), "接口出入参", "Log");
                        return xmlBack.GetXmlString();
                    }





                }


               

                // A separate ToOracleObj connection is opened just to run the collected INSERTs
                // and is closed straight after.
                ToOracleObj tocon = new ToOracleObj();
                tocon.InitDB();

                // ExecuteSqlIn receives every collected statement at once; its integer result is
                // taken as success when zero or greater.
                int k = tocon.ExecuteSqlIn(listSql);
                
                tocon.CloseDB();

                // Success needs both a non-negative result and at least one statement. A request
                // whose items all had zero or empty amounts therefore reports `住院押金充值失败！` even
                // though nothing went wrong in the database.
                if (k >= 0 && listSql.Count > 0)
                {

                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "0");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "住院押金充值成功！");
                    xmlBack.SetNodeValue("response", a2);

                    // TranSerialNO is the receipt number built in the last loop pass.
                    XmlElement a3 = xmlBack.CreateNode("TranSerialNO", rstransno);
                    xmlBack.SetNodeValue("response", a3);

                    //查询账户余额

                    string sqlma = @"select  (case when sum(amount) is null then 0 else  sum(amount) end)  
                        amount  from  prepayment_rcpt  where PATIENT_ID=(select PATIENT_ID from  pat_master_index   where  inp_no='" + EscapeSqlLiteral(InPatientID) + @"') and used_flag='0' and  TRANSACT_TYPE<>'作废' AND VISIT_ID>0  ";

                    // InBalance is the sum of AMOUNT over the patient's rows with used_flag '0',
                    // TRANSACT_TYPE not `作废` and VISIT_ID above 0, across all visits. The CASE
                    // turns a null sum, when no row matches, into 0.
                    DataTable dtma = DisposeModel.ToOracle.ExecuteSqlToDT(sqlma);
                    // An aggregate query with no GROUP BY yields one row, so the `0.00` branch is
                    // reached only if ExecuteSqlToDT returns null or an empty table.
                    if (dtma != null && dtma.Rows.Count > 0)
                    {
                        XmlElement a4 = xmlBack.CreateNode("InBalance", dtma.Rows[0]["amount"].ToString());
                        xmlBack.SetNodeValue("response", a4);
                    }
                    else
                    {
                        XmlElement a4 = xmlBack.CreateNode("InBalance", "0.00");
                        xmlBack.SetNodeValue("response", a4);
                    }



                }
                else
                {
                    // Reached when ExecuteSqlIn returns a negative value or no INSERT was
                    // collected.
                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement c1 = xmlBack.CreateNode("ErrorMsg", "住院押金充值失败！");
                    xmlBack.SetNodeValue("response", c1);

                    XmlElement c3 = xmlBack.CreateNode("TranSerialNO", "");
                    xmlBack.SetNodeValue("response", c3);

                    XmlElement c4 = xmlBack.CreateNode("InBalance", "");
                    xmlBack.SetNodeValue("response", c4);
                }



            }
            catch (Exception ee)
            {
                // Any exception from parsing, a SQL call or decimal.Parse lands here. The full
                // exception text, including its stack trace, is placed in ErrorMsg.
                XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                xmlBack.SetNodeValue("response", a1);

                XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                xmlBack.SetNodeValue("response", a2);

                XmlElement a3 = xmlBack.CreateNode("TranSerialNO", "");
                xmlBack.SetNodeValue("response", a3);

                XmlElement a4 = xmlBack.CreateNode("InBalance", "");
                xmlBack.SetNodeValue("response", a4);


            }

            // The request and response are logged together under the `接口出入参` category before every
            // normal return.
            DisposeModel.AddLog.AddTxt("接口名称：DoPrePayInHospital入参：" + strXML + "出参：" + xmlBack.GetXmlString(), "接口出入参", "Log");
            return xmlBack.GetXmlString();
        }
        #endregion

        #region 押金明细查询

        /// <summary>
        /// 押金明细查询
        /// </summary>
        /// <param name="strXML">入口字符串xml</param>
        /// <returns></returns>
        [WebMethod(Description = "押金明细查询")]
        public string QueryInHospitalPrePayRecord(string strXML)
        {
            // Lists the patient's unused deposit receipts in a date range, one Item per
            // prepayment_rcpt row.
            DisposeModel.ToXML xmlBack = new DisposeModel.ToXML();
            xmlBack.CreatXml();
            try
            {
                //解析传入的XML               
                DisposeModel.ToXML xmlRequest = new DisposeModel.ToXML();
                xmlRequest.CreatXml(strXML);

                //结点信息
                var TransCode = xmlRequest.GetFirstValue("Request/TransCode");//交易码
                // InPatientCardNO and InPatientID are both read from `Request/InPatientID`; only
                // InPatientCardNO is used in the query.
                var InPatientCardNO = xmlRequest.GetFirstValue("Request/InPatientID");//住院号
                var InPatientID = xmlRequest.GetFirstValue("Request/InPatientID");//病人id
                var StartDate = xmlRequest.GetFirstValue("Request/StartDate");//开始时间
                var EndDate = xmlRequest.GetFirstValue("Request/EndDate");//结束时间
                var UserID = xmlRequest.GetFirstValue("Request/UserID");//终端ID

                // StartDate and EndDate are expected as yyyy-mm-dd text. Appending 00:00:00 and
                // 23:59:59 makes both ends whole days, inclusive; for example, equal start and end
                // dates return that single day's receipts. Rows must also have used_flag '0' and a
                // visit_id other than '0'.
                string sqlIn = @"SELECT  * FROM  prepayment_rcpt  WHERE PATIENT_ID=(select PATIENT_ID from  pat_master_index   where  inp_no='" + EscapeSqlLiteral(InPatientCardNO) + @"')
                                AND TRANSACT_DATE>=TO_DATE('" + EscapeSqlLiteral(StartDate) + @" 00:00:00','yyyy-mm-dd hh24:mi:ss') 
                                AND TRANSACT_DATE<=TO_DATE('" + EscapeSqlLiteral(EndDate) + @" 23:59:59','yyyy-mm-dd hh24:mi:ss') and   used_flag='0' and   visit_id<>'0' ";

                // Each input is passed through EscapeSqlLiteral before being spliced into the SQL.
                // A date text that TO_DATE cannot read raises an Oracle error, which surfaces
                // through the catch block.
                DataTable dt = DisposeModel.ToOracle.ExecuteSqlToDT(sqlIn);

                // No matching rows reports `-1` with an Item of empty fields, so callers see a
                // failure rather than an empty list.
                if (dt != null && dt.Rows.Count > 0)
                {
                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "0");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "押金明细查询成功！");
                    xmlBack.SetNodeValue("response", a2);

                    // One List element gathers every Item; it is attached under `response` by the
                    // SetNodeValue call inside the loop.
                    XmlElement a3 = xmlBack.CreateNode("List", null);

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow drIn = dt.Rows[i];

                        //开始

                        XmlElement b0 = xmlBack.CreateNode("Item", null);

                        // InPatientNO joins PATIENT_ID and VISIT_ID with an underscore, so two
                        // receipts on different visits of the same patient differ only after the
                        // underscore.
                        XmlElement b1 = xmlBack.CreateNode("InPatientNO", drIn["PATIENT_ID"].ToString() + "_" + drIn["VISIT_ID"].ToString());
                        b0.AppendChild(b1);

                        XmlElement b2 = xmlBack.CreateNode("TranSerialNO", drIn["RCPT_NO"].ToString());
                        b0.AppendChild(b2);

                        XmlElement b3 = xmlBack.CreateNode("PrePayCost", drIn["AMOUNT"].ToString());
                        b0.AppendChild(b3);

                        XmlElement b4 = xmlBack.CreateNode("PayWay", drIn["PAY_WAY"].ToString());
                        b0.AppendChild(b4);

                        // IsBalance carries USED_FLAG as stored. The query filters on used_flag
                        // '0', so every returned Item shows `0` here.
                        XmlElement b5 = xmlBack.CreateNode("IsBalance", drIn["USED_FLAG"].ToString());
                        b0.AppendChild(b5);

                        XmlElement b6 = xmlBack.CreateNode("OperatorNO", drIn["OPERATOR_NO"].ToString());
                        b0.AppendChild(b6);

                        // TRANSACT_DATE is taken back through its text form and DateTime.Parse,
                        // then rewritten as yyyy-MM-dd HH:mm:ss. A null TRANSACT_DATE gives empty
                        // text, which makes the parse throw into the catch.
                        XmlElement b7 = xmlBack.CreateNode("OperDate", DateTime.Parse(drIn["TRANSACT_DATE"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                        b0.AppendChild(b7);

                        a3.AppendChild(b0);
                        // SetNodeValue is called with the same List element on every pass, after
                        // the new Item has been appended to it.
                        xmlBack.SetNodeValue("response", a3);

                    }










                }
                else
                {
                    // The failure shape keeps the same element names as the success shape, with
                    // one Item whose fields are all empty.
                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "押金明细查询失败！");
                    xmlBack.SetNodeValue("response", a2);

                    // The placeholder Item is nested inside List, then attached under `response`,
                    // as on the success path.
                    XmlElement b1 = xmlBack.CreateNode("List", null);

                    XmlElement b2 = xmlBack.CreateNode("Item", null);

                    XmlElement b3 = xmlBack.CreateNode("InPatientNO", "");
                    b2.AppendChild(b3);

                    XmlElement b4 = xmlBack.CreateNode("TranSerialNO", "");
                    b2.AppendChild(b4);

                    XmlElement b5 = xmlBack.CreateNode("PrePayCost", "");
                    b2.AppendChild(b5);

                    XmlElement b6 = xmlBack.CreateNode("PayWay", "");
                    b2.AppendChild(b6);

                    XmlElement b7 = xmlBack.CreateNode("IsBalance", "");
                    b2.AppendChild(b7);

                    XmlElement b8 = xmlBack.CreateNode("OperatorNO", "");
                    b2.AppendChild(b8);

                    XmlElement b9 = xmlBack.CreateNode("OperDate", "");
                    b2.AppendChild(b9);

                    b1.AppendChild(b2);
                    xmlBack.SetNodeValue("response", b1);

                }

            }
            catch (Exception ee)
            {
                // The exception text goes into ErrorMsg, as in the deposit top-up.
                XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                xmlBack.SetNodeValue("response", a1);

                XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                xmlBack.SetNodeValue("response", a2);

                XmlElement b1 = xmlBack.CreateNode("List", null);

                XmlElement b2 = xmlBack.CreateNode("Item", null);

                // In this catch path the empty field elements are attached directly under
                // `response`, and the empty Item and List are added afterwards. The error shape
                // therefore differs from the not-found shape above.
                XmlElement b3 = xmlBack.CreateNode("InPatientNO", "");
                xmlBack.SetNodeValue("response", b3);

                XmlElement b4 = xmlBack.CreateNode("TranSerialNO", "");
                xmlBack.SetNodeValue("response", b4);

                XmlElement b5 = xmlBack.CreateNode("PrePayCost", "");
                xmlBack.SetNodeValue("response", b5);

                XmlElement b6 = xmlBack.CreateNode("PayWay", "");
                xmlBack.SetNodeValue("response", b6);

                XmlElement b7 = xmlBack.CreateNode("IsBalance", "");
                xmlBack.SetNodeValue("response", b7);

                XmlElement b8 = xmlBack.CreateNode("OperatorNO", "");
                xmlBack.SetNodeValue("response", b8);

                XmlElement b9 = xmlBack.CreateNode("OperDate", "");
                xmlBack.SetNodeValue("response", b9);

                // b2 and b1 are attached as separate siblings; b2 is not appended inside b1 here.
                xmlBack.SetNodeValue("response", b2);
                xmlBack.SetNodeValue("response", b1);

            }

            // Logs this method's request and response under the same category as the deposit
            // top-up.
            DisposeModel.AddLog.AddTxt("接口名称：QueryInHospitalPrePayRecord入参：" + strXML + "出参：" + xmlBack.GetXmlString(), "接口出入参", "Log");
            return xmlBack.GetXmlString();
        }

        #endregion


        #endregion

        #region 住院缴费接口





        #region 住院结算信息查询
       
        /// <summary>
        /// 住院结算信息查询
        /// </summary>
        /// <param name="strXML">入口字符串xml</param>
        /// <returns></returns>
        [WebMethod(Description = "住院结算信息查询")]
        public string QueryInHospitalPayRecord(string strXML)
        {
            // Builds a settlement-information response whose fields all carry empty values. Its
            // only database call reads the server date, and that call decides between the `0` and
            // `-1` result codes.
            DisposeModel.ToXML xmlBack = new DisposeModel.ToXML();
            xmlBack.CreatXml();
            try
            {
                //解析传入的XML               
                DisposeModel.ToXML xmlRequest = new DisposeModel.ToXML();
                xmlRequest.CreatXml(strXML);


                //结点信息
                var TransCode = xmlRequest.GetFirstValue("Request/TransCode");//交易码
                var CardTypeID = xmlRequest.GetFirstValue("Request/CardTypeID");//就诊卡类型
                var CardNO = xmlRequest.GetFirstValue("Request/CardNO");//就诊卡号
                // The request fields are read into locals, but none of them is used in the query
                // or the response.
                var PatientID = xmlRequest.GetFirstValue("Request/PatientID");//病人编号
                var UserID = xmlRequest.GetFirstValue("Request/UserID");//操作（充值）终端ID

                // Selecting sysdate from dual returns one row whenever the query runs, so the
                // success branch follows unless ExecuteSqlToDT returns null or empty.
                string sql = @"select  sysdate as systemdate from dual";
                DataTable dt = DisposeModel.ToOracle.ExecuteSqlToDT(sql);

                // On success every field below is created with an empty value; callers receive the
                // element names with no data.
                if (dt != null && dt.Rows.Count > 0)
                {
                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "0");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "住院结算信息查询成功！");
                    xmlBack.SetNodeValue("response", a2);

                    // InPatientID, StartDate, EndDate, BedNO, DepartmentName, TotalCost,
                    // PrePayCost, PayItem, PayIemCount, IsPact, PactNO, HISFlowNO and PactFlowNO
                    // make up the response. The same set is repeated in the failure and catch
                    // branches.
                    XmlElement a3 = xmlBack.CreateNode("InPatientID", "");
                    xmlBack.SetNodeValue("response", a3);

                    XmlElement a4 = xmlBack.CreateNode("StartDate", "");
                    xmlBack.SetNodeValue("response", a4);

                    XmlElement a5 = xmlBack.CreateNode("EndDate", "");
                    xmlBack.SetNodeValue("response", a5);


                    XmlElement a6 = xmlBack.CreateNode("BedNO", "");
                    xmlBack.SetNodeValue("response", a6);

                    XmlElement a7 = xmlBack.CreateNode("DepartmentName", "");
                    xmlBack.SetNodeValue("response", a7);

                    XmlElement a8 = xmlBack.CreateNode("TotalCost", "");
                    xmlBack.SetNodeValue("response", a8);

                    XmlElement a9 = xmlBack.CreateNode("PrePayCost", "");
                    xmlBack.SetNodeValue("response", a9);

                    XmlElement a10 = xmlBack.CreateNode("PayItem", "");
                    xmlBack.SetNodeValue("response", a10);

                    XmlElement a11 = xmlBack.CreateNode("PayIemCount", "");
                    xmlBack.SetNodeValue("response", a11);


                    XmlElement a12 = xmlBack.CreateNode("IsPact", "");
                    xmlBack.SetNodeValue("response", a12);

                    XmlElement a13 = xmlBack.CreateNode("PactNO", "");
                    xmlBack.SetNodeValue("response", a13);

                    XmlElement a14 = xmlBack.CreateNode("HISFlowNO", "");
                    xmlBack.SetNodeValue("response", a14);

                    XmlElement a15 = xmlBack.CreateNode("PactFlowNO", "");
                    xmlBack.SetNodeValue("response", a15);


                  










                }
                else
                {
                    // The failure branch emits the same empty field set, differing only in
                    // ResultCode and ErrorMsg.
                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "住院结算信息查询失败！");
                    xmlBack.SetNodeValue("response", a2);

                    XmlElement a3 = xmlBack.CreateNode("InPatientID", "");
                    xmlBack.SetNodeValue("response", a3);

                    XmlElement a4 = xmlBack.CreateNode("StartDate", "");
                    xmlBack.SetNodeValue("response", a4);

                    XmlElement a5 = xmlBack.CreateNode("EndDate", "");
                    xmlBack.SetNodeValue("response", a5);


                    XmlElement a6 = xmlBack.CreateNode("BedNO", "");
                    xmlBack.SetNodeValue("response", a6);

                    XmlElement a7 = xmlBack.CreateNode("DepartmentName", "");
                    xmlBack.SetNodeValue("response", a7);

                    XmlElement a8 = xmlBack.CreateNode("TotalCost", "");
                    xmlBack.SetNodeValue("response", a8);

                    XmlElement a9 = xmlBack.CreateNode("PrePayCost", "");
                    xmlBack.SetNodeValue("response", a9);

                    XmlElement a10 = xmlBack.CreateNode("PayItem", "");
                    xmlBack.SetNodeValue("response", a10);

                    XmlElement a11 = xmlBack.CreateNode("PayIemCount", "");
                    xmlBack.SetNodeValue("response", a11);


                    XmlElement a12 = xmlBack.CreateNode("IsPact", "");
                    xmlBack.SetNodeValue("response", a12);

                    XmlElement a13 = xmlBack.CreateNode("PactNO", "");
                    xmlBack.SetNodeValue("response", a13);

                    XmlElement a14 = xmlBack.CreateNode("HISFlowNO", "");
                    xmlBack.SetNodeValue("response", a14);

                    XmlElement a15 = xmlBack.CreateNode("PactFlowNO", "");
                    xmlBack.SetNodeValue("response", a15);

                }

            }
            catch (Exception ee)
            {
                // The catch branch mirrors the failure branch, with the exception text in
                // ErrorMsg.
                XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                xmlBack.SetNodeValue("response", a1);

                XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                xmlBack.SetNodeValue("response", a2);

                XmlElement a3 = xmlBack.CreateNode("InPatientID", "");
                xmlBack.SetNodeValue("response", a3);

                XmlElement a4 = xmlBack.CreateNode("StartDate", "");
                xmlBack.SetNodeValue("response", a4);

                XmlElement a5 = xmlBack.CreateNode("EndDate", "");
                xmlBack.SetNodeValue("response", a5);


                XmlElement a6 = xmlBack.CreateNode("BedNO", "");
                xmlBack.SetNodeValue("response", a6);

                XmlElement a7 = xmlBack.CreateNode("DepartmentName", "");
                xmlBack.SetNodeValue("response", a7);

                XmlElement a8 = xmlBack.CreateNode("TotalCost", "");
                xmlBack.SetNodeValue("response", a8);

                XmlElement a9 = xmlBack.CreateNode("PrePayCost", "");
                xmlBack.SetNodeValue("response", a9);

                XmlElement a10 = xmlBack.CreateNode("PayItem", "");
                xmlBack.SetNodeValue("response", a10);

                XmlElement a11 = xmlBack.CreateNode("PayIemCount", "");
                xmlBack.SetNodeValue("response", a11);


                XmlElement a12 = xmlBack.CreateNode("IsPact", "");
                xmlBack.SetNodeValue("response", a12);

                XmlElement a13 = xmlBack.CreateNode("PactNO", "");
                xmlBack.SetNodeValue("response", a13);

                XmlElement a14 = xmlBack.CreateNode("HISFlowNO", "");
                xmlBack.SetNodeValue("response", a14);

                XmlElement a15 = xmlBack.CreateNode("PactFlowNO", "");
                xmlBack.SetNodeValue("response", a15);
            }

            // Returns without writing the entry and exit log that the deposit methods write.
            return xmlBack.GetXmlString();
        }

        #endregion

        #region 自助住院结算&lt;诊疗卡&gt;
       
        /// <summary>
        /// 自助住院结算&lt;诊疗卡&gt;
        /// </summary>
        /// <param name="strXML">入口字符串xml</param>
        /// <returns></returns>
        [WebMethod(Description = "自助住院结算<诊疗卡>")]
        public string DoPayInHospital(string strXML)
        {
            // Settles by card from a request whose paths use lowercase `request/`. The response
            // returns `0` with empty TranSerialNO and TranTime whenever the server-date query
            // returns a row.
            DisposeModel.ToXML xmlBack = new DisposeModel.ToXML();
            xmlBack.CreatXml();
            try
            {
                //解析传入的XML               
                DisposeModel.ToXML xmlRequest = new DisposeModel.ToXML();
                xmlRequest.CreatXml(strXML);


                //结点信息
                var TransCode = xmlRequest.GetFirstValue("request/TransCode");//交易码
                var CardTypeID = xmlRequest.GetFirstValue("request/CardTypeID");//就诊卡类型
                var CardNO = xmlRequest.GetFirstValue("request/CardNO");//就诊卡号
                var Password = xmlRequest.GetFirstValue("request/Password");//密码
                var InPatientID = xmlRequest.GetFirstValue("request/InPatientID");//住院号
                var UserID = xmlRequest.GetFirstValue("request/UserID");//终端ID

                //结点信息字符串XMl 
                xmlRequest.GetNodes("request/List");

                // Iterates the nodes matched by `request/List` and reads five attributes from each
                // into locals that are not used after the loop. A missing attribute makes
                // Attributes[...] return null, and `.Value` then throws a NullReferenceException
                // into the catch.
                foreach (XmlNode PayMode in xmlRequest.objNodes)
                {
                    var PayTypeID = PayMode.Attributes["PayTypeID"].Value.ToString();//支付方式编号
                    var PayModeName = PayMode.Attributes["PayModeName"].Value.ToString();//支付方式名称
                    var PayAmt = PayMode.Attributes["PayAmt"].Value.ToString();//支付金额
                    var PayNO = PayMode.Attributes["PayNO"].Value.ToString();//凭证号
                    var PayCardNO = PayMode.Attributes["PayCardNO"].Value.ToString();//凭证号二
                }



                // As in the settlement query, this sysdate lookup alone decides the result code.
                string sql = @"select  sysdate as systemdate from dual";
                DataTable dt = DisposeModel.ToOracle.ExecuteSqlToDT(sql);

                // On success TranSerialNO and TranTime are returned empty.
                if (dt != null && dt.Rows.Count > 0)
                {
                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "0");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "自助住院结算<诊疗卡>成功！");
                    xmlBack.SetNodeValue("response", a2);

                    XmlElement a3 = xmlBack.CreateNode("TranSerialNO", "");
                    xmlBack.SetNodeValue("response", a3);

                    XmlElement a4 = xmlBack.CreateNode("TranTime", "");
                    xmlBack.SetNodeValue("response", a4);


                }
                else
                {
                    // The failure branch returns the same two fields, both empty.
                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "自助住院结算<诊疗卡>失败！");
                    xmlBack.SetNodeValue("response", a2);

                    XmlElement a3 = xmlBack.CreateNode("TranSerialNO", "");
                    xmlBack.SetNodeValue("response", a3);

                    XmlElement a4 = xmlBack.CreateNode("TranTime", "");
                    xmlBack.SetNodeValue("response", a4);
                }

            }
            catch (Exception ee)
            {
                // The exception text is placed in ErrorMsg, and the field set matches the other
                // branches.
                XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                xmlBack.SetNodeValue("response", a1);

                XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                xmlBack.SetNodeValue("response", a2);

                XmlElement a3 = xmlBack.CreateNode("TranSerialNO", "");
                xmlBack.SetNodeValue("response", a3);

                XmlElement a4 = xmlBack.CreateNode("TranTime", "");
                xmlBack.SetNodeValue("response", a4);
            }

            // Returns without writing the entry and exit log.
            return xmlBack.GetXmlString();
        }
        #endregion

        #region 住院费用信息列表
        
        /// <summary>
        /// 住院费用信息列表
        /// </summary>
        /// <param name="strXML">入口字符串xml</param>
        /// <returns></returns>
        [WebMethod(Description = "住院费用信息列表")]
        public string QueryInHospitalPayRecordList(string strXML)
        {
            // Lists the daily billing totals of the patient's open visit, one Item per billing
            // day, each with a flag for whether print records exist.
            DisposeModel.ToXML xmlBack = new DisposeModel.ToXML();
            xmlBack.CreatXml();
            try
            {
                //解析传入的XML               
                DisposeModel.ToXML xmlRequest = new DisposeModel.ToXML();
                xmlRequest.CreatXml(strXML);

                //结点信息
                var TransCode = xmlRequest.GetFirstValue("Request/TransCode");//交易码
                // InPatientCardNO and InPatientID are both read from `Request/InPatientID`; only
                // InPatientCardNO reaches the SQL.
                var InPatientCardNO = xmlRequest.GetFirstValue("Request/InPatientID");//住院号
                var InPatientID = xmlRequest.GetFirstValue("Request/InPatientID");//病人id
                // The start date is read from `BeginDate`, whereas the deposit detail query uses
                // `StartDate`.
                var StartDate = xmlRequest.GetFirstValue("Request/BeginDate");//开始时间
                var EndDate = xmlRequest.GetFirstValue("Request/EndDate");//结束时间
                var UserID = xmlRequest.GetFirstValue("Request/UserID");//终端ID



                // Joins open visits to INP_BILL_DETAIL, keeps visits admitted within the requested
                // range, and sums charges per billing day, using a yyyy-MM-dd string as the group
                // key. The window runs from 00:00:01 of the start day to 23:59:59 of the end day,
                // and days come back in ascending order. Both dates go through DateTime.Parse
                // first, so unparseable text throws into the catch.
                string sqlIn = @"select sum(charges) charges, billing_date_time
                              from (select charges,
                                           to_char(b.billing_date_time, 'yyyy-MM-dd') billing_date_time
                                      from pat_visit a
                                      join INP_BILL_DETAIL b
                                        on (a.PATIENT_ID = b.PATIENT_ID and
                                           a.visit_id = b.visit_id)
                                     where DISCHARGE_DATE_TIME is null
                                       and a.PATIENT_ID =
                                           (select patient_id
                                              from pat_master_index
                                             where inp_no = '" + EscapeSqlLiteral(InPatientCardNO) + @"')
                                       and ADMISSION_DATE_TIME >=
                                           to_date('" + DateTime.Parse(StartDate).ToString("yyyy/MM/dd 00:00:01") + @"',
                                                   'yyyy/MM/dd hh24:mi:ss')
                                       and ADMISSION_DATE_TIME <=
                                           to_date('" + DateTime.Parse(EndDate).ToString("yyyy/MM/dd 23:59:59") + @"',
                                                   'yyyy/MM/dd hh24:mi:ss'))
                             group by billing_date_time  
                             ORDER BY billing_date_time ";


                // The range filters on the admission time, so every bill of a visit admitted
                // inside the range is included, even bills dated outside it.
                DataTable dt = DisposeModel.ToOracle.ExecuteSqlToDT(sqlIn);

                if (dt != null && dt.Rows.Count > 0)
                {
                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "0");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "住院费用信息列表获取成功！");
                    xmlBack.SetNodeValue("response", a2);

                    XmlElement a3 = xmlBack.CreateNode("List", null);

                    // Items are built in the query's ascending day order.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow drIn = dt.Rows[i];

                        //开始

                        XmlElement b0 = xmlBack.CreateNode("Item", null);

                        // billing_date_time holds yyyy-MM-dd text, so parsing and reformatting it
                        // gives that day with time 00:00:00 in FeeDate.
                        XmlElement b1 = xmlBack.CreateNode("FeeDate", DateTime.Parse(drIn["billing_date_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                        b0.AppendChild(b1);


                        // TotalCost is the summed charges for that billing day.
                        XmlElement b2 = xmlBack.CreateNode("TotalCost", drIn["charges"].ToString());
                        b0.AppendChild(b2);

                        //判断打印  0不能打印   1可以打印
                        string sqlprt = @"select * from INP_BILL_DETAIL_PRINT  where patient_id=(select patient_id
                                              from pat_master_index
                                             where inp_no = '" + EscapeSqlLiteral(InPatientCardNO) + @"')";

                        // The print lookup filters only by patient, not by visit or billing day.
                        // It runs once per item and gives the same answer for every item in one
                        // response.
                        DataTable dtprt = DisposeModel.ToOracle.ExecuteSqlToDT(sqlprt);

                        // OutReportPrint is `1` when any INP_BILL_DETAIL_PRINT row exists for the
                        // patient, and `0` otherwise.
                        if (dtprt != null && dtprt.Rows.Count>0 )
                        {
                            XmlElement b3 = xmlBack.CreateNode("OutReportPrint", "1");
                            b0.AppendChild(b3);
                        }
                        else
                        {
                            XmlElement b3 = xmlBack.CreateNode("OutReportPrint", "0");
                            b0.AppendChild(b3);
                        }







                        // Each finished Item goes into the List, which is attached under
                        // `response` once after the loop.
                        a3.AppendChild(b0);
                    }

                    // Unlike the deposit detail query, List is attached a single time, after all
                    // items are appended.
                    xmlBack.SetNodeValue("response", a3);
                }
                else
                {
                    // No billing days found reports `-1` with a List holding one Item whose
                    // FeeDate, TotalCost and OutReportPrint are empty.
                    XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                    xmlBack.SetNodeValue("response", a1);

                    XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "住院费用信息列表获取失败！");
                    xmlBack.SetNodeValue("response", a2);

                    XmlElement b1 = xmlBack.CreateNode("List", null);

                    XmlElement b0 = xmlBack.CreateNode("Item", null);

                    XmlElement b2 = xmlBack.CreateNode("FeeDate", "");
                    b0.AppendChild(b2);

                    XmlElement b3 = xmlBack.CreateNode("TotalCost", "");
                    b0.AppendChild(b3);

                    XmlElement b4 = xmlBack.CreateNode("OutReportPrint", "");
                    b0.AppendChild(b4);


                    b1.AppendChild(b0);
                    xmlBack.SetNodeValue("response", b1);
                }

            }
            catch (Exception ee)
            {
                // The catch branch builds the same placeholder List and Item, nested the same way,
                // with the exception text in ErrorMsg.
                XmlElement a1 = xmlBack.CreateNode("ResultCode", "-1");
                xmlBack.SetNodeValue("response", a1);

                XmlElement a2 = xmlBack.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                xmlBack.SetNodeValue("response", a2);

                XmlElement b1 = xmlBack.CreateNode("List", null);

                XmlElement b0 = xmlBack.CreateNode("Item", null);

                XmlElement b2 = xmlBack.CreateNode("FeeDate", "");
                b0.AppendChild(b2);

                XmlElement b3 = xmlBack.CreateNode("TotalCost", "");
                b0.AppendChild(b3);

                XmlElement b4 = xmlBack.CreateNode("OutReportPrint", "");
                b0.AppendChild(b4);


                b1.AppendChild(b0);
                xmlBack.SetNodeValue("response", b1);
            }

            // Logs the request and response for this method before returning.
            DisposeModel.AddLog.AddTxt("接口名称：QueryInHospitalPayRecordList入参：" + strXML + "出参：" + xmlBack.GetXmlString(), "接口出入参", "Log");
            return xmlBack.GetXmlString();
        }

        #endregion

        #endregion

    }
}
