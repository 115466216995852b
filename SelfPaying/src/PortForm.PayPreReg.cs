/*
 * Takes a self-service kiosk request that claims a registration number for an existing
 * appointment, and answers with an XML response. It parses the request XML, finds the appointment
 * in clinic_master and reads the amount and pay type from the request's item list. When the pay
 * type is "2" it checks the registration fee and the patient's unused deposit balance, then uses
 * up deposit receipts from the oldest onward. It gathers every write in one list: receipt updates,
 * leftover and settlement rows, and the clinic_master update. It hands that list to
 * ToOracleObj.ExecuteSqlIn in a single call, then re-reads the appointment to fill the success
 * response. Every exit, the catch included, writes the same response element names, logs the input
 * with the password masked together with the output, and returns the XML string.
 */
using SystemModel.DisposeModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Text.RegularExpressions;
using System.Xml;

namespace SelfPaying
{
    public partial class PortForm
    {
        /// <summary>
        /// 预约挂号取号
        /// </summary>
        /// <param name="strXML">入参XML</param>
        /// <returns></returns>
        [System.Web.Services.WebMethod(Description = "预约挂号取号")]
        public string PayPreReg(string strXML)
        {
            // objXML is the response document. It is built before the try so that the catch can
            // still fill it and the shared exit at the end can return it.
            ToXML objXML = new ToXML();
            objXML.CreatXml();//创建输入XML实体
            string sResult;
            // Replaces the text of every Password element with asterisks before anything is
            // logged. The pattern is non-greedy, so each element is masked on its own, and
            // Singleline lets the match cross line breaks. A null or empty request skips the
            // replacement, because Regex.Replace throws on a null input.
            string logXML = string.IsNullOrEmpty(strXML) ? strXML : Regex.Replace(strXML, "<Password>.*?</Password>", "<Password>******</Password>", RegexOptions.Singleline);
            try
            {
                ToXML objXMLIN = new ToXML();
                // From here on, any exception thrown by parsing, a query or a Decimal.Parse is
                // turned into the "系统错误" response by the catch block.
                objXMLIN.CreatXml(strXML);


                string tranCode = objXMLIN.GetFirstValue("Request/TransCode");//交易代码	01	
                // The request date is used only further down, to decide whether a same-day serial
                // number is assigned.
                string date = objXMLIN.GetFirstValue("Request/Date");//交易日期	是(14)	YYYYMMDDHH 
                // patientID filters prepayment_rcpt together with the card number, and it is
                // echoed back as PatientID in the success response.
                string patientID = objXMLIN.GetFirstValue("Request/PatientID");//平台病人ID	是(50)	
                string cardTypeID = objXMLIN.GetFirstValue("Request/CardTypeID");//	卡类型ID		是(50)	
                // The card number is the second filter on prepayment_rcpt in the balance and
                // receipt queries. It is also written as CARD_NO on the settlement row.
                string cardnno = objXMLIN.GetFirstValue("Request/CardNO");//	0：就诊卡卡号
                //1：医院电子病历号
                //2：条形码
                //3：二维码
                string password = objXMLIN.GetFirstValue("Request/Password");//就诊卡密码	否(16)	
                // regFlow is matched against CLINIC_NO. Single quotes are doubled wherever it goes
                // into a SQL literal, and null becomes an empty string.
                string regFlow = objXMLIN.GetFirstValue("Request/RegFlow");//预约流水号	是(30)	
                string doctorID = objXMLIN.GetFirstValue("Request/DoctorID");//预约医生ID	是(20)	
                // userID is stored as OPERATOR_NO on the new receipt rows and as operator on the
                // clinic_master update.
                string userID = objXMLIN.GetFirstValue("Request/UserID");//自助取号机编号	是(36)	自助取号机ID
                //医保
                string sipatientinfo = objXMLIN.GetFirstValue("Request/SITransInfo/SIPatientInfo");
                string siinputinfo = objXMLIN.GetFirstValue("Request/SITransInfo/SIInputInfo");
                string sioutput = objXMLIN.GetFirstValue("Request/SITransInfo/SIOutput");
                //3.	验证该预约流水号在表clinic_master，是否存在（字段：CLINIC_NO  ）
                string regSql = "select * from clinic_master  WHERE CLINIC_NO='" + (regFlow ?? "").Replace("'", "''") + "' and registration_status<>1 ";
                DataTable dt = null;
                dt = ToOracle.ExecuteSqlToDT(regSql);
                // GetNodes fills objNodes. The loop below reads only the children of objNodes[0],
                // so any later Item elements are ignored.
                objXMLIN.GetNodes("Request/List/Item");
                // Defaults used when the item has no Amount or PayTypeID child: amount "0", pay
                // type "0" and the label "自微信".
                string amount = "0";
                string payway = "自微信";
                string paytypeid = "0";
                foreach (XmlNode xn in objXMLIN.objNodes[0].ChildNodes)
                {
                    // If Amount appears more than once, the last value read wins, and the same
                    // holds for PayTypeID.
                    if (xn.Name.ToString().Equals("Amount"))
                    {
                        amount = xn.InnerText.ToString();
                    }
                    if (xn.Name.ToString() == "PayTypeID")
                    {
                        // paytypeid keeps the raw code even when it has no case below. Only the
                        // value "2" changes the deposit checks and writes further down.
                        paytypeid = xn.InnerText.ToString();
                        // Maps codes "0" to "7" to the pay-way label that is written to PAY_WAY
                        // and pay_way. Any other code leaves the label at its previous value.
                        switch (xn.InnerText.ToString())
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
                }
                // Statements are appended in the order they must run. Nothing is written to the
                // database until ExecuteSqlIn receives the whole list.
                List<string> sqlList = new List<string>();
                // An empty Amount element becomes "0", so the later Decimal.Parse calls see a
                // number. Non-numeric text still throws and ends in the catch.
                if (amount.Length <= 0)
                {
                    amount = "0";
                }
                // A non-empty table means the appointment exists and is not in status 1. Only its
                // first row is used from here on.
                if (dt != null && dt.Rows.Count > 0)//3.1如果不存在，返回失败
                {

                    #region 获取挂号费
                    /*分析微信下单接口，获取费用
                     * 1.先查询挂号单记录 ----clincmaster 表 clinictype 字段
                     * 2.根据挂号类型再查询关联收费项目和挂号单计费项目 ----clinictypesetting 表 priceitem字段
                     * 3.根据以上计费项目查询挂号费--- ---pricelist表 price字段
                     */
                    string pricenum = @"SELECT  B.PRICE FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + dt.Rows[0]["CLINIC_TYPE"].ToString() + @"' 
                            and stop_date is null";
                    // Adds up PRICE over every price item linked to the appointment's CLINIC_TYPE
                    // whose setting has no stop_date. For example, items of 5.00 and 10.00 give
                    // regprice 15.00.
                    DataTable pricedt = ToOracle.ExecuteSqlToDT(pricenum);
                    Decimal regprice = 0;
                    if (pricedt != null && pricedt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in pricedt.Rows)
                        {
                            // The LEFT JOIN can return a null PRICE, which ToString turns into an
                            // empty string. Such rows are skipped here instead of being parsed.
                            if (dr["PRICE"].ToString().Length > 0)
                            {
                                regprice += Decimal.Parse(dr["PRICE"].ToString());
                            }
                        }
                    }
                    #endregion
                    // The fee check applies only to pay type "2". For example, regprice 15 with
                    // amount 10 is rejected, while amount 15 or more passes. Other pay types skip
                    // it.
                    if (regprice > Decimal.Parse(amount) && paytypeid.Equals("2"))
                    {
                        // This early return fills every response element name with an empty value,
                        // logs, and returns from inside the try. The shared log at the end of the
                        // method is therefore not reached for this request.
                        XmlElement e4 = objXML.CreateNode("ResultCode", "-1");
                        objXML.SetNodeValue("response", e4);
                        XmlElement e5 = objXML.CreateNode("ErrorMsg", "缴费不足（挂号费用大于缴费费用）！");
                        objXML.SetNodeValue("response", e5);
                        XmlElement e6 = objXML.CreateNode("TranSerialNO", "");
                        objXML.SetNodeValue("response", e6);
                        XmlElement e7 = objXML.CreateNode("RegFlow", "");
                        objXML.SetNodeValue("response", e7);
                        XmlElement e8 = objXML.CreateNode("DoctorID", "");
                        objXML.SetNodeValue("response", e8);
                        XmlElement e9 = objXML.CreateNode("SeeTime", "");
                        objXML.SetNodeValue("response", e9);
                        XmlElement e10 = objXML.CreateNode("SeeNO", "");
                        objXML.SetNodeValue("response", e10);
                        XmlElement e11 = objXML.CreateNode("RegType", "");
                        objXML.SetNodeValue("response", e11);
                        XmlElement e12 = objXML.CreateNode("PatientName", "");
                        objXML.SetNodeValue("response", e12);
                        XmlElement e13 = objXML.CreateNode("PatientID", "");
                        objXML.SetNodeValue("response", e13);
                        XmlElement e14 = objXML.CreateNode("FeeType", "");
                        objXML.SetNodeValue("response", e14);
                        XmlElement e15 = objXML.CreateNode("FeeItem", "");
                        objXML.SetNodeValue("response", e15);
                        XmlElement e16 = objXML.CreateNode("DepartmentName", "");
                        objXML.SetNodeValue("response", e16);
                        XmlElement e17 = objXML.CreateNode("DepartmentAddress", "");
                        objXML.SetNodeValue("response", e17);
                        XmlElement e18 = objXML.CreateNode("DoctorName", "");
                        objXML.SetNodeValue("response", e18);
                        XmlElement e19 = objXML.CreateNode("Balance", "");
                        objXML.SetNodeValue("response", e19);
                        sResult = objXML.GetXmlString();
                        AddLog.AddTxt("接口名称：PayPreReg入参：" + logXML + "出参：" + objXML.GetXmlString(), "接口出入参", "Log");
                        return sResult;
                    }
                    #region 如果为预交金支付 检查余额是否充足
                    // Sums the unused deposit rows (used_flag '0', visit_id '0') for this patient
                    // and card. The CASE turns a null sum into 0, so the query returns one row
                    // with 0 even when nothing matches.
                    string temp1 = "select (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt  where patient_id='" + (patientID ?? "").Replace("'", "''") + "' and card_no='" + (cardnno ?? "").Replace("'", "''") + "' and used_flag='0' and   visit_id='0'";
                    DataTable dt1 = ToOracle.ExecuteSqlToDT(temp1);
                    // With the CASE above, an empty table here comes only from a null or empty
                    // query result. Even then it is rejected only for pay type "2".
                    if ((dt1 == null || dt1.Rows.Count == 0) && paytypeid.Equals("2"))
                    {
                        XmlElement e4 = objXML.CreateNode("ResultCode", "-1");
                        objXML.SetNodeValue("response", e4);
                        XmlElement e5 = objXML.CreateNode("ErrorMsg", "余额不足！");
                        objXML.SetNodeValue("response", e5);
                        XmlElement e6 = objXML.CreateNode("TranSerialNO", "");
                        objXML.SetNodeValue("response", e6);
                        XmlElement e7 = objXML.CreateNode("RegFlow", "");
                        objXML.SetNodeValue("response", e7);
                        XmlElement e8 = objXML.CreateNode("DoctorID", "");
                        objXML.SetNodeValue("response", e8);
                        XmlElement e9 = objXML.CreateNode("SeeTime", "");
                        objXML.SetNodeValue("response", e9);
                        XmlElement e10 = objXML.CreateNode("SeeNO", "");
                        objXML.SetNodeValue("response", e10);
                        XmlElement e11 = objXML.CreateNode("RegType", "");
                        objXML.SetNodeValue("response", e11);
                        XmlElement e12 = objXML.CreateNode("PatientName", "");
                        objXML.SetNodeValue("response", e12);
                        XmlElement e13 = objXML.CreateNode("PatientID", "");
                        objXML.SetNodeValue("response", e13);
                        XmlElement e14 = objXML.CreateNode("FeeType", "");
                        objXML.SetNodeValue("response", e14);
                        XmlElement e15 = objXML.CreateNode("FeeItem", "");
                        objXML.SetNodeValue("response", e15);
                        XmlElement e16 = objXML.CreateNode("DepartmentName", "");
                        objXML.SetNodeValue("response", e16);
                        XmlElement e17 = objXML.CreateNode("DepartmentAddress", "");
                        objXML.SetNodeValue("response", e17);
                        XmlElement e18 = objXML.CreateNode("DoctorName", "");
                        objXML.SetNodeValue("response", e18);
                        XmlElement e19 = objXML.CreateNode("Balance", "");
                        objXML.SetNodeValue("response", e19);
                        sResult = objXML.GetXmlString();
                        AddLog.AddTxt("接口名称：PayPreReg入参：" + logXML + "出参：" + objXML.GetXmlString(), "接口出入参", "Log");
                        return sResult;
                    }
                    if (paytypeid.Equals("2"))
                    {
                        // Compares the paid amount, not the fee, against the unused balance. For
                        // example, amount 20 against balance 15 fails, and an equal amount passes.
                        if (Decimal.Parse(amount) > Decimal.Parse(dt1.Rows[0]["amount"].ToString()))
                        {
                            XmlElement e4 = objXML.CreateNode("ResultCode", "-1");
                            objXML.SetNodeValue("response", e4);
                            XmlElement e5 = objXML.CreateNode("ErrorMsg", "余额不足！");
                            objXML.SetNodeValue("response", e5);
                            XmlElement e6 = objXML.CreateNode("TranSerialNO", "");
                            objXML.SetNodeValue("response", e6);
                            XmlElement e7 = objXML.CreateNode("RegFlow", "");
                            objXML.SetNodeValue("response", e7);
                            XmlElement e8 = objXML.CreateNode("DoctorID", "");
                            objXML.SetNodeValue("response", e8);
                            XmlElement e9 = objXML.CreateNode("SeeTime", "");
                            objXML.SetNodeValue("response", e9);
                            XmlElement e10 = objXML.CreateNode("SeeNO", "");
                            objXML.SetNodeValue("response", e10);
                            XmlElement e11 = objXML.CreateNode("RegType", "");
                            objXML.SetNodeValue("response", e11);
                            XmlElement e12 = objXML.CreateNode("PatientName", "");
                            objXML.SetNodeValue("response", e12);
                            XmlElement e13 = objXML.CreateNode("PatientID", "");
                            objXML.SetNodeValue("response", e13);
                            XmlElement e14 = objXML.CreateNode("FeeType", "");
                            objXML.SetNodeValue("response", e14);
                            XmlElement e15 = objXML.CreateNode("FeeItem", "");
                            objXML.SetNodeValue("response", e15);
                            XmlElement e16 = objXML.CreateNode("DepartmentName", "");
                            objXML.SetNodeValue("response", e16);
                            XmlElement e17 = objXML.CreateNode("DepartmentAddress", "");
                            objXML.SetNodeValue("response", e17);
                            XmlElement e18 = objXML.CreateNode("DoctorName", "");
                            objXML.SetNodeValue("response", e18);
                            XmlElement e19 = objXML.CreateNode("Balance", "");
                            objXML.SetNodeValue("response", e19);
                            sResult = objXML.GetXmlString();
                            AddLog.AddTxt("接口名称：PayPreReg入参：" + logXML + "出参：" + objXML.GetXmlString(), "接口出入参", "Log");
                            return sResult;
                        }
                    }
                    #endregion
                    //先支付预交金
                    decimal amountPay = decimal.Parse(amount);//写入支付金额
                    // amountLeft is the part of the payment not yet covered. It shrinks as
                    // receipts are used up.
                    decimal amountLeft = amountPay;
                    // Picks the positive, unused receipts for the patient and card, ordered by
                    // transact_date, so the oldest receipts are used first.
                    string sqlpre = " select  * from  prepayment_rcpt   where patient_id='" + (patientID ?? "").Replace("'", "''") + "' and card_no='" + (cardnno ?? "").Replace("'", "''") + "'  and  amount>0 and used_flag='0' and   visit_id='0' order by  transact_date";
                    DataTable dtpre = ToOracle.ExecuteSqlToDT(sqlpre);
                    // The loop runs only for pay type "2", so other pay types never mark or split
                    // receipts. Every pass fetches a new sequence value, even when that value goes
                    // unused.
                    for (int i = 0; i < dtpre.Rows.Count && paytypeid.Equals("2"); i++)
                    {
                        DataRow dtr = dtpre.Rows[i];
                        string temp2 = "SELECT  SEQ_RCPT_ZZJ.NEXTVAL rmnu from dual";
                        DataTable dt2 = ToOracle.ExecuteSqlToDT(temp2);
                        // This receipt covers what is left: it is marked used, and any excess goes
                        // into a new unused row. For example, receipts 8 and 12 paying 15: the
                        // first is used whole and leaves 7, and the second is used and a 5 row is
                        // added.
                        if (decimal.Parse(dtpre.Rows[i]["amount"].ToString()) >= amountLeft)
                        {
                            sqlList.Add("update prepayment_rcpt  set used_flag='1' where rcpt_no='" + dtr["rcpt_no"].ToString() + "' and patient_id='" + dtr["patient_id"].ToString() + "' and   visit_id='0'");
                            if (decimal.Parse(dtpre.Rows[i]["amount"].ToString()) > amountLeft)
                            {
                                ToOraclSql os2 = new ToOraclSql();
                                os2.SetTableName("prepayment_rcpt");
                                os2.SetInsert("PATIENT_ID", patientID, "0");
                                // The new receipt number is "ZA" followed by
                                // SystemGetID.Get36Coding of this pass's sequence value with the
                                // argument 6.
                                os2.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(dt2.Rows[0]["rmnu"].ToString(), 6), "0");
                                // The leftover row holds the receipt amount minus what was still
                                // owed (12 − 7 = 5 in the example above). It has used_flag '0', so
                                // it counts toward later balance sums.
                                os2.SetInsert("AMOUNT", ((decimal.Parse(dtpre.Rows[i]["amount"].ToString())) - amountLeft).ToString(), "0");
                                os2.SetInsert("TRANSACT_TYPE", "结余", "0");
                                os2.SetInsert("PAY_WAY", payway, "0");
                                os2.SetInsert("TRANSACT_DATE", "SYSDATE", "2");
                                os2.SetInsert("OPERATOR_NO", userID, "0");
                                os2.SetInsert("VISIT_ID", "0", "0");
                                os2.SetInsert("USED_FLAG", "0", "0");
                                // The leftover row keeps the CARD_NO of the receipt it was split
                                // from, so it still matches the patient-and-card balance queries.
                                os2.SetInsert("CARD_NO", dtr["CARD_NO"].ToString(), "1");
                                sqlList.Add(os2.GetInsert());
                            }
                            // Setting i to the row count ends the loop once the payment is fully
                            // covered, so later receipts are left untouched.
                            i = dtpre.Rows.Count;
                        }
                        else
                        {
                            // A receipt smaller than what is still owed is used up whole, and its
                            // amount comes off the remainder.
                            amountLeft = (amountLeft - decimal.Parse(dtr["AMOUNT"].ToString()));
                            sqlList.Add("update prepayment_rcpt  set used_flag='1' where rcpt_no='" + dtr["rcpt_no"].ToString() + "' and patient_id='" + dtr["patient_id"].ToString() + "' and   visit_id='0'");
                        }
                    }
                    // The sequence value for the settlement row is fetched before the pay-type
                    // check, so it is taken even when no row is inserted.
                    string temp1rmnu = "SELECT  SEQ_RCPT_ZZJ.NEXTVAL rmnu from dual";
                    DataTable dt1rmnu = ToOracle.ExecuteSqlToDT(temp1rmnu);
                    // For pay type "2", adds a "结算" row whose amount is the request amount with a
                    // minus sign in front, e.g. "15.00" becomes "-15.00". It has used_flag '1', so
                    // the balance sums, which filter on '0', never include it.
                    if (paytypeid.Equals("2"))
                    {
                        ToOraclSql os = new ToOraclSql();
                        os.SetTableName("prepayment_rcpt");
                        os.SetInsert("PATIENT_ID", patientID, "0");
                        os.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(dt1rmnu.Rows[0]["rmnu"].ToString(), 6), "0");
                        os.SetInsert("AMOUNT", "-" + amount, "0");
                        os.SetInsert("TRANSACT_TYPE", "结算", "0");
                        os.SetInsert("PAY_WAY", payway, "0");
                        os.SetInsert("TRANSACT_DATE", "SYSDATE", "2");
                        os.SetInsert("OPERATOR_NO", userID, "0");
                        os.SetInsert("VISIT_ID", "0", "0");
                        os.SetInsert("USED_FLAG", "1", "0");
                        os.SetInsert("CARD_NO", cardnno, "1");
                        sqlList.Add(os.GetInsert());
                    }

                    //6.	更新预约挂号信息表clinic_master
                    #region 生成患者流水号
                    int serid;
                    //查询当天流水号
                    string sqlpnum = "select max(serial_no_actual)+1 aa from clinic_master  where visit_date=to_date('" + DateTime.Parse(dt.Rows[0]["visit_date"].ToString()).ToString("yyyy/MM/dd") + @"','yyyy/mm/dd')
                    and clinic_label = '" + dt.Rows[0]["clinic_label"].ToString() + @"' and visit_time_desc = '" + dt.Rows[0]["visit_time_desc"].ToString() + @"'";
                    // The query returns max(serial_no_actual)+1 over rows with the same visit
                    // date, clinic_label and visit_time_desc. Over no matching rows the max is
                    // null, so aa comes back empty.
                    DataTable dtpnum = ToOracle.ExecuteSqlToDT(sqlpnum);
                    // If the request date starts with eight digits, those digits are taken as the
                    // date; otherwise DateTime.Parse reads it. A serial number is assigned only
                    // when that date equals today, and any other date gives 0. A date that cannot
                    // be parsed throws into the catch.
                    if ((Regex.IsMatch(date, "^[0-9]{8}") ? date.Substring(0, 8) : DateTime.Parse(date).ToString("yyyyMMdd")).Equals(DateTime.Now.ToString("yyyyMMdd")))
                    {
                        if (dtpnum != null && dtpnum.Rows.Count > 0)
                        {
                            // An empty aa means no serial has been taken yet for this date, label
                            // and time slot, so numbering starts at 1.
                            if (dtpnum.Rows[0]["aa"].ToString().Equals(""))
                            {
                                serid = 1;
                            }
                            else
                            {
                                // Otherwise the next number is the highest existing serial plus
                                // one. For example, an existing highest serial of 7 gives 8.
                                serid = int.Parse(dtpnum.Rows[0]["aa"].ToString());
                            }
                        }
                        else
                        {
                            serid = 1;
                        }
                    }
                    else
                    {
                        serid = 0;
                    }
                    #endregion
                    string cardno2 = "";
                    if (paytypeid.Equals("2"))
                    {
                        cardno2 = cardnno;
                    }
                    // Marks the appointment with status 2 and stores the operator, serial number,
                    // current time from GetNowDate and pay-way label. This statement is added
                    // last, so it follows all the deposit statements in the list.
                    string updateRegSql = "update clinic_master set registration_status = 2,operator='" + (userID ?? "").Replace("'", "''") + "',SERIAL_NO_ACTUAL='" + serid + "' ,REGISTERING_DATE=to_date('" + GetNowDate("yyyy/MM/dd HH:mm:ss") + "','yyyy/mm/dd hh24:mi:ss'), pay_way='" + payway + @"' WHERE CLINIC_NO='" + (regFlow ?? "").Replace("'", "''") + "'";
                    sqlList.Add(updateRegSql);
                    ToOracleObj _Oracle = new ToOracleObj();
                    _Oracle.InitDB();
                    // The whole list goes to the database in one ExecuteSqlIn call, and the
                    // connection is closed right after.
                    int updateOut = _Oracle.ExecuteSqlIn(sqlList);
                    _Oracle.CloseDB();

                    //7.	返回：
                    bool flag = updateOut >= 0;
                    if (flag)
                    {
                        // Re-reads the appointment by CLINIC_NO alone, so the response shows the
                        // serial and status just written.
                        string temp0 = "select  * from  clinic_master   WHERE CLINIC_NO='" + (regFlow ?? "").Replace("'", "''") + "'";
                        DataTable dt0 = ToOracle.ExecuteSqlToDT(temp0);
                        XmlElement e4 = objXML.CreateNode("ResultCode", "0");
                        objXML.SetNodeValue("response", e4);
                        XmlElement e5 = objXML.CreateNode("ErrorMsg", "预约取号成功！");
                        objXML.SetNodeValue("response", e5);
                        // TranSerialNO and RegFlow both carry CLINIC_NO. In the success response,
                        // DoctorID is added later, after DepartmentAddress, while in the failure
                        // responses it follows RegFlow.
                        XmlElement e6 = objXML.CreateNode("TranSerialNO", dt0.Rows[0]["CLINIC_NO"].ToString());
                        objXML.SetNodeValue("response", e6);
                        XmlElement e7 = objXML.CreateNode("RegFlow", dt0.Rows[0]["CLINIC_NO"].ToString());
                        objXML.SetNodeValue("response", e7);
                        // SeeTime joins the string form of VISIT_DATE with VISIT_TIME_DESC.
                        XmlElement e8 = objXML.CreateNode("SeeTime", "日期：" + dt0.Rows[0]["VISIT_DATE"].ToString() + " 时段：" + dt0.Rows[0]["VISIT_TIME_DESC"].ToString());
                        objXML.SetNodeValue("response", e8);
                        XmlElement e9 = objXML.CreateNode("SeeNO", dt0.Rows[0]["SERIAL_NO_ACTUAL"].ToString());
                        objXML.SetNodeValue("response", e9);
                        XmlElement e10 = objXML.CreateNode("RegType", dt0.Rows[0]["CLINIC_TYPE"].ToString());
                        objXML.SetNodeValue("response", e10);
                        XmlElement e11 = objXML.CreateNode("PatientName", dt0.Rows[0]["NAME"].ToString());
                        objXML.SetNodeValue("response", e11);
                        XmlElement e12 = objXML.CreateNode("PatientID", patientID);
                        objXML.SetNodeValue("response", e12);
                        XmlElement e13 = objXML.CreateNode("FeeType", dt0.Rows[0]["CHARGE_TYPE"].ToString());
                        objXML.SetNodeValue("response", e13);
                        XmlElement e14 = objXML.CreateNode("FeeItem", dt0.Rows[0]["CLINIC_LABEL"].ToString());
                        objXML.SetNodeValue("response", e14);
                        // DepartmentName comes from CLINIC_INDEX.CLINIC_POSITION for the
                        // appointment's clinic label. DepartmentAddress is always sent empty.
                        string deptSql = "SELECT  *  FROM    CLINIC_INDEX   WHERE  CLINIC_LABEL='" + dt0.Rows[0]["CLINIC_LABEL"].ToString() + "'";
                        DataTable dtDept = ToOracle.ExecuteSqlToDT(deptSql);
                        if (dtDept != null && dtDept.Rows.Count > 0)
                        {
                            XmlElement e15 = objXML.CreateNode("DepartmentName", dtDept.Rows[0]["CLINIC_POSITION"].ToString());
                            objXML.SetNodeValue("response", e15);
                            XmlElement e16 = objXML.CreateNode("DepartmentAddress", "");
                            objXML.SetNodeValue("response", e16);
                        }
                        else
                        {
                            XmlElement e15 = objXML.CreateNode("DepartmentName", "");
                            objXML.SetNodeValue("response", e15);
                            XmlElement e16 = objXML.CreateNode("DepartmentAddress", "");
                            objXML.SetNodeValue("response", e16);
                        }
                        // The doctor is looked up by USER_NAME equal to the appointment's DOCTOR
                        // and by dept_code equal to VISIT_DEPT. A match sends input_code as
                        // DoctorID and NAME as DoctorName.
                        string doctorSql = @"select * from STAFF_DICT where USER_NAME = '" + dt0.Rows[0]["DOCTOR"].ToString() + @"' and dept_code = '" +
                            dt0.Rows[0]["VISIT_DEPT"].ToString() + @"'";
                        DataTable dtDoctor = ToOracle.ExecuteSqlToDT(doctorSql);
                        if (dtDoctor != null && dtDoctor.Rows.Count > 0)
                        {
                            XmlElement e17 = objXML.CreateNode("DoctorID", dtDoctor.Rows[0]["input_code"].ToString());
                            objXML.SetNodeValue("response", e17);
                            XmlElement e18 = objXML.CreateNode("DoctorName", dtDoctor.Rows[0]["NAME"].ToString());
                            objXML.SetNodeValue("response", e18);
                        }
                        else
                        {
                            // Without a staff match, DoctorID falls back to the raw DOCTOR value
                            // and DoctorName is left empty.
                            XmlElement e17 = objXML.CreateNode("DoctorID", dt0.Rows[0]["DOCTOR"].ToString());
                            objXML.SetNodeValue("response", e17);
                            XmlElement e18 = objXML.CreateNode("DoctorName", "");
                            objXML.SetNodeValue("response", e18);
                        }



                        #region 查询预交金 余额
                        // The balance is re-queried after the writes, so it reflects the receipts
                        // used and any leftover row. For example, receipts 8 and 12 paying 15
                        // leave a balance of 5.
                        string balanceSql = "select (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt  where patient_id='" + (patientID ?? "").Replace("'", "''") + "' and card_no='" + (cardnno ?? "").Replace("'", "''") + "' and used_flag='0' and   visit_id='0'";
                        DataTable dtBalance = ToOracle.ExecuteSqlToDT(balanceSql);
                        if (dtBalance != null && dtBalance.Rows.Count > 0)
                        {
                            XmlElement e18 = objXML.CreateNode("Balance", dtBalance.Rows[0]["amount"].ToString());
                            objXML.SetNodeValue("response", e18);
                        }
                        else
                        {
                            // "0.00" is sent only when the balance query gives no row. A zero sum
                            // would otherwise appear as the database's own 0.
                            XmlElement e18 = objXML.CreateNode("Balance", "0.00");
                            objXML.SetNodeValue("response", e18);
                        }
                        #endregion
                    }
                    else
                    {
                        // Write failure: the response holds every element name with an empty
                        // value, like the other failure paths.
                        XmlElement e4 = objXML.CreateNode("ResultCode", "-1");
                        objXML.SetNodeValue("response", e4);
                        XmlElement e5 = objXML.CreateNode("ErrorMsg", "预约挂号取号写入失败！");
                        objXML.SetNodeValue("response", e5);
                        XmlElement e6 = objXML.CreateNode("TranSerialNO", "");
                        objXML.SetNodeValue("response", e6);
                        XmlElement e7 = objXML.CreateNode("RegFlow", "");
                        objXML.SetNodeValue("response", e7);
                        XmlElement e8 = objXML.CreateNode("DoctorID", "");
                        objXML.SetNodeValue("response", e8);
                        XmlElement e9 = objXML.CreateNode("SeeTime", "");
                        objXML.SetNodeValue("response", e9);
                        XmlElement e10 = objXML.CreateNode("SeeNO", "");
                        objXML.SetNodeValue("response", e10);
                        XmlElement e11 = objXML.CreateNode("RegType", "");
                        objXML.SetNodeValue("response", e11);
                        XmlElement e12 = objXML.CreateNode("PatientName", "");
                        objXML.SetNodeValue("response", e12);
                        XmlElement e13 = objXML.CreateNode("PatientID", "");
                        objXML.SetNodeValue("response", e13);
                        XmlElement e14 = objXML.CreateNode("FeeType", "");
                        objXML.SetNodeValue("response", e14);
                        XmlElement e15 = objXML.CreateNode("FeeItem", "");
                        objXML.SetNodeValue("response", e15);
                        XmlElement e16 = objXML.CreateNode("DepartmentName", "");
                        objXML.SetNodeValue("response", e16);
                        XmlElement e17 = objXML.CreateNode("DepartmentAddress", "");
                        objXML.SetNodeValue("response", e17);
                        XmlElement e18 = objXML.CreateNode("DoctorName", "");
                        objXML.SetNodeValue("response", e18);
                        XmlElement e19 = objXML.CreateNode("Balance", "");
                        objXML.SetNodeValue("response", e19);
                    }
                }
                else
                {
                    // Reached when the flow number is not in clinic_master, has status 1, or the
                    // lookup returned null.
                    XmlElement e4 = objXML.CreateNode("ResultCode", "-1");
                    objXML.SetNodeValue("response", e4);
                    XmlElement e5 = objXML.CreateNode("ErrorMsg", "预约挂号取号失败！");
                    objXML.SetNodeValue("response", e5);
                    XmlElement e6 = objXML.CreateNode("TranSerialNO", "");
                    objXML.SetNodeValue("response", e6);
                    XmlElement e7 = objXML.CreateNode("RegFlow", "");
                    objXML.SetNodeValue("response", e7);
                    XmlElement e8 = objXML.CreateNode("DoctorID", "");
                    objXML.SetNodeValue("response", e8);
                    XmlElement e9 = objXML.CreateNode("SeeTime", "");
                    objXML.SetNodeValue("response", e9);
                    XmlElement e10 = objXML.CreateNode("SeeNO", "");
                    objXML.SetNodeValue("response", e10);
                    XmlElement e11 = objXML.CreateNode("RegType", "");
                    objXML.SetNodeValue("response", e11);
                    XmlElement e12 = objXML.CreateNode("PatientName", "");
                    objXML.SetNodeValue("response", e12);
                    XmlElement e13 = objXML.CreateNode("PatientID", "");
                    objXML.SetNodeValue("response", e13);
                    XmlElement e14 = objXML.CreateNode("FeeType", "");
                    objXML.SetNodeValue("response", e14);
                    XmlElement e15 = objXML.CreateNode("FeeItem", "");
                    objXML.SetNodeValue("response", e15);
                    XmlElement e16 = objXML.CreateNode("DepartmentName", "");
                    objXML.SetNodeValue("response", e16);
                    XmlElement e17 = objXML.CreateNode("DepartmentAddress", "");
                    objXML.SetNodeValue("response", e17);
                    XmlElement e18 = objXML.CreateNode("DoctorName", "");
                    objXML.SetNodeValue("response", e18);
                    XmlElement e19 = objXML.CreateNode("Balance", "");
                    objXML.SetNodeValue("response", e19);
                }
            }
            catch (Exception ex)
            {
                // The error message carries the full ex.ToString() text, including the stack
                // trace, after the "系统错误：" prefix.
                XmlElement e4 = objXML.CreateNode("ResultCode", "-1");
                objXML.SetNodeValue("response", e4);
                XmlElement e5 = objXML.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                objXML.SetNodeValue("response", e5);
                XmlElement e6 = objXML.CreateNode("TranSerialNO", "");
                objXML.SetNodeValue("response", e6);
                XmlElement e7 = objXML.CreateNode("RegFlow", "");
                objXML.SetNodeValue("response", e7);
                XmlElement e8 = objXML.CreateNode("DoctorID", "");
                objXML.SetNodeValue("response", e8);
                XmlElement e9 = objXML.CreateNode("SeeTime", "");
                objXML.SetNodeValue("response", e9);
                XmlElement e10 = objXML.CreateNode("SeeNO", "");
                objXML.SetNodeValue("response", e10);
                XmlElement e11 = objXML.CreateNode("RegType", "");
                objXML.SetNodeValue("response", e11);
                XmlElement e12 = objXML.CreateNode("PatientName", "");
                objXML.SetNodeValue("response", e12);
                XmlElement e13 = objXML.CreateNode("PatientID", "");
                objXML.SetNodeValue("response", e13);
                XmlElement e14 = objXML.CreateNode("FeeType", "");
                objXML.SetNodeValue("response", e14);
                XmlElement e15 = objXML.CreateNode("FeeItem", "");
                objXML.SetNodeValue("response", e15);
                XmlElement e16 = objXML.CreateNode("DepartmentName", "");
                objXML.SetNodeValue("response", e16);
                XmlElement e17 = objXML.CreateNode("DepartmentAddress", "");
                objXML.SetNodeValue("response", e17);
                XmlElement e18 = objXML.CreateNode("DoctorName", "");
                objXML.SetNodeValue("response", e18);
                XmlElement e19 = objXML.CreateNode("Balance", "");
                objXML.SetNodeValue("response", e19);
            }
            // Shared exit for the success, write-failure, not-found and exception paths. The early
            // returns above build and log their own response.
            sResult = objXML.GetXmlString();
            AddLog.AddTxt("接口名称：PayPreReg入参：" + logXML + "出参：" + objXML.GetXmlString(), "接口出入参", "Log");
            return sResult;
        }
    }
}
