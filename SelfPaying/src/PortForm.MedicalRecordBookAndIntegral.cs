/*
 * Runs three web service operations on PortForm, each taking an XML request string and returning
 * an XML reply string built with ToXML. DoPurchaseMedicalRecordNOte finds the patient by card
 * number and card type and checks the card's unused prepayment balance against the requested
 * amount. It then collects every write in one list and hands that list to ToOracleObj.ExecuteSqlIn
 * at the end: prepayment consumption when the pay type is "2", then an outpatient receipt master,
 * a payment row and a bill-item row. QueryIntegralInfo and pay_Print only read the database time
 * and answer with fixed element sets. In each method a thrown exception is caught and written into
 * the reply with ResultCode -1.
 */
using SystemModel.DisposeModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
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
        /// 购买病历本
        /// </summary>
        /// <param name="strXML">接收数据</param>
        /// <returns>返回数据</returns>
        [WebMethod(Description = "购买病历本")]
        public string DoPurchaseMedicalRecordNOte(string strXML)
        {
            // The reply document is created before the try block so the catch handler can still
            // append to it. Every branch below writes the same twelve elements in the same order,
            // ResultCode first and DepartmentAddress last. A new field has to be added to all five
            // branches to keep replies uniform.
            ToXML classXml = new ToXML();
            //返回 XML包
            classXml.CreatXml();
            try
            {
                // The request is parsed into a second ToXML instance. Its paths start with a
                // capital "Request", while the two methods further down read "request"; element
                // names are matched exactly.
                ToXML classRecXml = new ToXML();
                //接收XML包
                classRecXml.CreatXml(strXML);

                //外部交易码
                string transCode = classRecXml.GetFirstValue("Request/TransCode");

                //病历号
                string cardNO = classRecXml.GetFirstValue("Request/CardNO");
                // Each single quote in the card number is doubled before the number is placed in
                // the SQL text, so O'1 is sent as 'O''1'. cardNOSql feeds the queries here, and
                // the unchanged cardNO is what the consumption row stores.
                string cardNOSql = (cardNO ?? "").Replace("'", "''");

                //卡类型Id
                string cardTypeID = classRecXml.GetFirstValue("Request/CardTypeID");

                // int.Parse throws on a missing or non-numeric CardTypeID, and the catch block
                // reports it as a system error. Enum.GetName turns the number into the name of the
                // matching CardTypeID member. The query compares medical_card_memo.card_type with
                // that name, not with the number.
                var cardtype = Enum.GetName(typeof(DataModel.EnumModel.clsEnum.CardTypeID), int.Parse(cardTypeID));
                //挂号时间
                string regDate = classRecXml.GetFirstValue("Request/RegDate");

                //收银员
                string userID = classRecXml.GetFirstValue("Request/UserID");

                //处方List
                XmlNodeList xmlRecList = classRecXml.GetNodes("Request/List/Item");

                //金额
                string amount = "0";

                // Default payment label. It is kept when the request has no PayTypeID or has one
                // outside "0" to "7". The label is written into PAY_WAY, MONEY_TYPE and the
                // prepayment rows.
                string remark = "自微信";

                // Stays "0" when PayTypeID is absent. Only the exact text "2" turns on the
                // prepayment consumption block further down.
                string payTypeID = "0";

                // Scans the children of the first node in objNodes for Amount and PayTypeID by
                // exact, case-sensitive name. Each match overwrites the variable, so when an
                // element appears twice the later one wins.
                foreach (XmlNode node in classRecXml.objNodes[0].ChildNodes)
                {
                    if (node.Name.ToString().Equals("Amount"))
                    {
                        amount = node.InnerText.ToString();
                    }
                    if (node.Name.ToString() == "PayTypeID")
                    {
                        payTypeID = node.InnerText.ToString();
                        // The switch runs on the raw text, so values such as "02" or " 2" fall to
                        // default and leave the previous label in place. payTypeID has already
                        // taken the raw text, so such a value also does not count as "2" below.
                        switch (node.InnerText.ToString())
                        {
                            case "0":
                                remark = "自现金";
                                break;
                            case "1":
                                remark = "自银行卡";
                                break;
                            case "2":
                                remark = "自预交金";
                                break;
                            case "3":
                                remark = "自消费卡";
                                break;
                            case "4":
                                remark = "自三方";
                                break;
                            case "5":
                                remark = "自医保";
                                break;
                            case "6":
                                remark = "自支付宝";
                                break;
                            case "7":
                                remark = "自微信";
                                break;
                            default:
                                break;
                        }
                    }
                }

                // decimal.Parse uses the server's current culture and throws on empty or
                // non-numeric text. Without an Amount element the default "0" fails this test. The
                // thrown exception reaches the catch block, which returns ResultCode -1 with the
                // message in ErrorMsg. Example: "-5" and "0" are rejected, and "0.01" passes.
                if (decimal.Parse(amount) <= 0)
                {
                    throw new ArgumentOutOfRangeException("Amount", amount, "金额必须大于零！");
                }

                //检索患者信息
                string sql = $@"select pat_card_memo.*,medical_card_memo.*,Trunc(MONTHS_BETWEEN(
                            to_date(to_char(sysdate, 'yyyy-MM-dd'), 'yyyy-MM-dd'),
　　                            DATE_OF_BIRTH) / 12) date_of_birth_age
                                  from pat_card_memo
                                  left join medical_card_memo
                                    on(pat_card_memo.card_no = medical_card_memo.card_no)
                                 where pat_card_memo.card_no = '{cardNOSql}'
                                   and medical_card_memo.card_type = '{cardtype}'
                                   and account_status = '0'";
                // The query joins the patient to its card record and keeps only rows whose
                // card_type equals the enum name and whose account_status is '0'. It also adds
                // date_of_birth_age: MONTHS_BETWEEN(today, DATE_OF_BIRTH) divided by 12 and
                // truncated, so 245 months gives 20.41 and then 20. The WHERE clause filters on
                // medical_card_memo columns, so a patient with no matching card row yields no row
                // despite the left join.
                DataTable patlist = ToOracle.ExecuteSqlToDT(sql);

                // When nothing matches, the else branch answers "购买病历本失败". When several rows
                // match, Rows[0] supplies every patient field used below.
                if (patlist != null && patlist.Rows.Count > 0)
                {
                    //检测卡剩余余额
                    var balanceSql = $@" select  (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt   where patient_id='{patlist.Rows[0]["patient_id"].ToString()}' and card_no='{cardNOSql}'  and used_flag='0' and   visit_id='0'";
                    // balanceSql sums amount over this patient's prepayment_rcpt rows for this
                    // card that are unused (used_flag '0') and not tied to a visit (visit_id '0').
                    // The CASE turns the NULL that SUM gives over no rows into 0. The same text
                    // runs again after the writes to report the new balance.
                    DataTable accountbalance = ToOracle.ExecuteSqlToDT(balanceSql);
                    // This balance check applies to every pay type, not only to prepayment.
                    // Example: a balance of 70 with Amount 30 continues, while a balance of 25
                    // goes to the "卡余额不足" reply.
                    if (accountbalance != null && accountbalance.Rows.Count > 0 && decimal.Parse(accountbalance.Rows[0]["amount"].ToString()) >= decimal.Parse(amount))
                    {
                        // sqlArr holds every INSERT and UPDATE in the order they are to run.
                        // Nothing is written to the tables until ExecuteSqlIn receives the whole
                        // list. The sequence values fetched in between are drawn from SEQ_RCPT_ZZJ
                        // immediately.
                        var sqlArr = new List<string>();
                        // The part of the purchase not yet covered while receipts are being
                        // consumed.
                        var remainingCost = decimal.Parse(amount);

                        //检测数据
                        var prepaySql = $@" select  * from  prepayment_rcpt   where patient_id='{patlist.Rows[0]["patient_id"].ToString()}' and card_no='{cardNOSql}'  and  amount>0 and used_flag='0' and   visit_id='0' order by  transact_date";
                        // Candidate receipts are the positive, unused, visit-free rows for this
                        // patient and card, ordered by transact_date. The oldest prepayments are
                        // therefore spent first.
                        DataTable Accountlist = ToOracle.ExecuteSqlToDT(prepaySql);

                        //预缴金
                        if (payTypeID.Equals("2"))
                        {
                            // A receipt smaller than remainingCost is marked used and its amount
                            // subtracted. The first receipt that covers what is left is marked
                            // used, its surplus is written back as a new 结余 receipt, and the loop
                            // stops. Example with Amount 30 and receipts of 20 then 50: 20 < 30
                            // marks the first used and leaves 10. Then 50 >= 10 marks the second
                            // used and inserts a 结余 row of 40.
                            for (int i = 0; i < Accountlist.Rows.Count; i++)
                            {
                                DataRow dr = Accountlist.Rows[i];
                                // Uses >=, so a receipt exactly equal to what is left also closes
                                // the payment in this branch.
                                if (decimal.Parse(Accountlist.Rows[i]["amount"].ToString()) >= remainingCost)
                                {
                                    // The consumed receipt is flagged used as a whole. Partial use
                                    // shows up only through the new balance row; this row's amount
                                    // is never changed.
                                    sqlArr.Add("update prepayment_rcpt  set used_flag='1' where rcpt_no='" + dr["rcpt_no"].ToString() + "' and patient_id='" + dr["patient_id"].ToString() + "'  and   visit_id='0'");
                                    // Strictly greater: with 10 left and a receipt of 10, the
                                    // receipt is flagged used and no 结余 row is added.
                                    if (decimal.Parse(Accountlist.Rows[i]["amount"].ToString()) > remainingCost)
                                    {
                                        // Each new prepayment_rcpt row draws its own SEQ_RCPT_ZZJ
                                        // value. The 结余 row, the 结算 row and the outpatient receipt
                                        // therefore get different RCPT_NO values.
                                        var balanceSeqSql = "SELECT  SEQ_RCPT_ZZJ.NEXTVAL rmnu from dual";
                                        DataTable numRcptBegin = ToOracle.ExecuteSqlToDT(balanceSeqSql);

                                        // A fresh ToOraclSql builder collects table name and
                                        // column values, and GetInsert then yields the INSERT text
                                        // appended to sqlArr.
                                        ToOraclSql insertPayBa = new ToOraclSql(); //新建对象
                                        insertPayBa.SetTableName("prepayment_rcpt");     //设置数据库表名
                                        insertPayBa.SetInsert("PATIENT_ID", patlist.Rows[0]["patient_id"].ToString(), "0");
                                        // Receipt numbers are "ZA" followed by
                                        // SystemGetID.Get36Coding of the sequence value with 6 as
                                        // its second argument. Every receipt number in this method
                                        // is formed the same way.
                                        insertPayBa.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(numRcptBegin.Rows[0]["rmnu"].ToString(), 6), "0");
                                        // Surplus is receipt amount minus remainingCost, e.g. 50 -
                                        // 10 = 40. It is stored with USED_FLAG '0' and VISIT_ID
                                        // '0', so balanceSql and later purchases count it.
                                        insertPayBa.SetInsert("AMOUNT", (decimal.Parse(Accountlist.Rows[i]["amount"].ToString()) - remainingCost).ToString(), "0");
                                        insertPayBa.SetInsert("TRANSACT_TYPE", "结余", "0");
                                        insertPayBa.SetInsert("pay_way", remark, "0");   //收款方式
                                        // Raw SQL expressions such as SYSDATE are passed with "2",
                                        // and the last column of each builder is passed with "1".
                                        // Keep that pattern when adding or reordering columns.
                                        insertPayBa.SetInsert("TRANSACT_DATE", "SYSDATE", "2");  //收款日期
                                        insertPayBa.SetInsert("OPERATOR_NO", userID, "0"); //收款员
                                        insertPayBa.SetInsert("VISIT_ID", "0", "0");
                                        insertPayBa.SetInsert("USED_FLAG", "0", "0");
                                        // The card number comes from the consumed receipt row
                                        // rather than from the request.
                                        insertPayBa.SetInsert("CARD_NO", dr["CARD_NO"].ToString(), "1");
                                        sqlArr.Add(insertPayBa.GetInsert());
                                    }
                                    // Moves i past the last row so the for loop ends right after
                                    // the covering receipt.
                                    i = Accountlist.Rows.Count;
                                }
                                else
                                {
                                    // The receipt is used up entirely: its amount leaves
                                    // remainingCost and the row is flagged used.
                                    remainingCost = remainingCost - decimal.Parse(dr["AMOUNT"].ToString());
                                    sqlArr.Add("update prepayment_rcpt  set used_flag='1' where rcpt_no='" + dr["rcpt_no"].ToString() + "' and patient_id='" + dr["patient_id"].ToString() + "' and   visit_id='0'");
                                }
                            }

                            // After the loop, one 结算 row records the whole purchase as a negative
                            // prepayment amount.
                            var consumeSeqSql = "SELECT  SEQ_RCPT_ZZJ.NEXTVAL rmnu from dual";
                            DataTable numRcptFY = ToOracle.ExecuteSqlToDT(consumeSeqSql);

                            ToOraclSql insertConsume = new ToOraclSql();
                            insertConsume.SetTableName("prepayment_rcpt");     //设置数据库表名
                            insertConsume.SetInsert("PATIENT_ID", patlist.Rows[0]["patient_id"].ToString(), "0");
                            insertConsume.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(numRcptFY.Rows[0]["rmnu"].ToString(), 6), "0");
                            // The amount text is prefixed with "-", so "30" becomes "-30". The row
                            // is stored with USED_FLAG '1', and balanceSql only sums used_flag '0'
                            // rows, so this row never counts toward the balance.
                            insertConsume.SetInsert("AMOUNT", "-" + amount, "0");
                            insertConsume.SetInsert("TRANSACT_TYPE", "结算", "0"); //销账
                            insertConsume.SetInsert("PAY_WAY", remark, "0");
                            insertConsume.SetInsert("TRANSACT_DATE", "SYSDATE", "2");  //收款日期
                            insertConsume.SetInsert("OPERATOR_NO", userID, "0"); //收款员
                            insertConsume.SetInsert("VISIT_ID", "0", "0");
                            insertConsume.SetInsert("USED_FLAG", "1", "0");
                            // Stores the card number exactly as it arrived in the request.
                            insertConsume.SetInsert("CARD_NO", cardNO, "1");
                            sqlArr.Add(insertConsume.GetInsert());
                        }

                        //获取RCPT_NO
                        var rcptSeqSql = "SELECT  SEQ_RCPT_ZZJ.NEXTVAL rmnu from dual";
                        // One sequence value serves all three outpatient rows below.
                        // outp_rcpt_master, outp_payments_money and outp_bill_items receive the
                        // same RCPT_NO, which ties them together. These rows are queued for every
                        // pay type that passed the balance check.
                        DataTable numRcpt = ToOracle.ExecuteSqlToDT(rcptSeqSql);
                        ToOraclSql insertRcpt = new ToOraclSql(); //新建对象
                        insertRcpt.SetTableName("outp_rcpt_master");     //设置数据库表名
                        insertRcpt.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(numRcpt.Rows[0]["rmnu"].ToString(), 6), "0");
                        // Patient id, name, identity and charge type are copied from the first row
                        // of the patient query.
                        insertRcpt.SetInsert("PATIENT_ID", patlist.Rows[0]["PATIENT_ID"].ToString(), "0");
                        insertRcpt.SetInsert("NAME", patlist.Rows[0]["NAME"].ToString(), "0");
                        insertRcpt.SetInsert("NAME_PHONETIC", "", "0");
                        insertRcpt.SetInsert("IDENTITY", patlist.Rows[0]["IDENTITY"].ToString(), "0");
                        insertRcpt.SetInsert("CHARGE_TYPE", patlist.Rows[0]["CHARGE_TYPE"].ToString(), "0");
                        insertRcpt.SetInsert("UNIT_IN_CONTRACT", "1", "0");
                        // VISIT_DATE comes from the web server clock via DateTime.Now, while the
                        // prepayment rows use the database SYSDATE. The "HH" format gives 24-hour
                        // hours and matches hh24 in the Oracle mask.
                        insertRcpt.SetInsert("VISIT_DATE", "TO_DATE('" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "','yyyy/MM/dd hh24:mi:ss')", "2");  //收款日期
                        // Both totals carry the requested amount text exactly as received.
                        insertRcpt.SetInsert("TOTAL_COSTS", amount, "0");
                        insertRcpt.SetInsert("TOTAL_CHARGES", amount, "0");
                        insertRcpt.SetInsert("OPERATOR_NO", userID, "1"); //收款员
                        sqlArr.Add(insertRcpt.GetInsert());

                        // The variable is reassigned to a new ToOraclSql for each table, so no
                        // column from the previous insert carries over.
                        insertRcpt = new ToOraclSql(); //新建对象
                        insertRcpt.SetTableName("outp_payments_money");     //设置数据库表名
                        insertRcpt.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(numRcpt.Rows[0]["rmnu"].ToString(), 6), "0");
                        // A single payment line numbered 1 carries the whole amount under the
                        // pay-type label, with a refunded amount of 0.00.
                        insertRcpt.SetInsert("PAYMENT_NO", "1", "0");
                        insertRcpt.SetInsert("MONEY_TYPE", remark, "0");
                        insertRcpt.SetInsert("PAYMENT_AMOUNT", amount, "0");
                        insertRcpt.SetInsert("REFUNDED_AMOUNT", "0.00", "0");
                        insertRcpt.SetInsert("PREPAY_NO", "", "0");
                        insertRcpt.SetInsert("YJ_FLAG", "", "0");
                        insertRcpt.SetInsert("YJ_DT_IMPBACK", "", "1");
                        sqlArr.Add(insertRcpt.GetInsert());

                        insertRcpt = new ToOraclSql(); //新建对象
                        // One bill item for the 病历本: quantity 1.00, price factor 1.0000, and item
                        // price, costs and charges all equal to the amount. For Amount 30,
                        // ITEM_PRICE × AMOUNT = 30 × 1.00 = 30, matching COSTS.
                        insertRcpt.SetTableName("outp_bill_items");     //设置数据库表名
                        insertRcpt.SetInsert("VISIT_DATE", "to_date('" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "','yyyy/MM/dd hh24:mi:ss')", "2");  //收款日期
                        insertRcpt.SetInsert("VISIT_NO", "1", "0");
                        // Same RCPT_NO text as the master and payment rows, rebuilt from the same
                        // numRcpt value.
                        insertRcpt.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(numRcpt.Rows[0]["rmnu"].ToString(), 6), "0");
                        insertRcpt.SetInsert("ITEM_NO", "1", "0");
                        insertRcpt.SetInsert("ITEM_CLASS", "Z", "0");
                        insertRcpt.SetInsert("CLASS_ON_RCPT", "O", "0");
                        insertRcpt.SetInsert("ITEM_CODE", "Z9999999", "0");
                        insertRcpt.SetInsert("ITEM_NAME", "病历本", "0");
                        insertRcpt.SetInsert("ITEM_SPEC", "/", "0");
                        insertRcpt.SetInsert("AMOUNT", "1.00", "0");
                        insertRcpt.SetInsert("UNITS", "本", "0");
                        insertRcpt.SetInsert("PERFORMED_BY", "0107", "0");
                        insertRcpt.SetInsert("COSTS", amount, "0");
                        insertRcpt.SetInsert("CHARGES", amount, "0");
                        insertRcpt.SetInsert("CONFIRMED_OPERATOR", "", "0");
                        insertRcpt.SetInsert("CONFIRMED_DATETIME", "", "0");
                        insertRcpt.SetInsert("INVOICE_NO", "", "0");
                        insertRcpt.SetInsert("FLAG", "0", "0");
                        insertRcpt.SetInsert("REPETITION", "1", "0");
                        insertRcpt.SetInsert("CLASS_ON_RECKONING", "028", "0");
                        insertRcpt.SetInsert("SUBJ_CODE", "220", "0");
                        insertRcpt.SetInsert("PRICE_QUOTIETY", "1.0000", "0");
                        insertRcpt.SetInsert("ITEM_PRICE", amount, "0");
                        insertRcpt.SetInsert("ORDER_NO", "", "0");
                        insertRcpt.SetInsert("SUB_ORDER_NO", "", "0");
                        insertRcpt.SetInsert("PRINTED_RCPT_NO", "", "0");
                        insertRcpt.SetInsert("ADMINISTRATION", "", "1");
                        sqlArr.Add(insertRcpt.GetInsert());

                        //3、执行
                        ToOracleObj objDb = new ToOracleObj();
                        // Opens the connection, runs the whole sqlArr list in one ExecuteSqlIn
                        // call and closes the connection. A negative return value is taken as
                        // failure below.
                        objDb.InitDB();
                        int intRet = objDb.ExecuteSqlIn(sqlArr); //执行
                        objDb.CloseDB();

                        // On a negative result the method answers ResultCode -1 and returns at
                        // once, leaving every data field empty.
                        if (intRet < 0)
                        {
                            XmlElement ResultCode1 = classXml.CreateNode("ResultCode", "-1");
                            classXml.SetNodeValue("response", ResultCode1);
                            XmlElement ErrorMsg1 = classXml.CreateNode("ErrorMsg", "结算失败，（数据库写入失败，请联系管理人员）！");
                            classXml.SetNodeValue("response", ErrorMsg1);
                            XmlElement SerNO1 = classXml.CreateNode("SerNO", "");
                            classXml.SetNodeValue("response", SerNO1);
                            XmlElement RegDate1 = classXml.CreateNode("RegDate", "");
                            classXml.SetNodeValue("response", RegDate1);
                            XmlElement PatientName1 = classXml.CreateNode("PatientName", "");
                            classXml.SetNodeValue("response", PatientName1);
                            XmlElement PatientNO1 = classXml.CreateNode("PatientNO", "");
                            classXml.SetNodeValue("response", PatientNO1);
                            XmlElement DoctorID1 = classXml.CreateNode("DoctorID", "");
                            classXml.SetNodeValue("response", DoctorID1);
                            XmlElement DoctortName1 = classXml.CreateNode("DoctortName", "");
                            classXml.SetNodeValue("response", DoctortName1);
                            XmlElement Cost = classXml.CreateNode("Cost", "");
                            classXml.SetNodeValue("response", Cost);
                            XmlElement DepartmentID = classXml.CreateNode("DepartmentID", "");
                            classXml.SetNodeValue("response", DepartmentID);
                            XmlElement DepartmentName = classXml.CreateNode("DepartmentName", "");
                            classXml.SetNodeValue("response", DepartmentName);
                            XmlElement DepartmentAddress = classXml.CreateNode("DepartmentAddress", "");
                            classXml.SetNodeValue("response", DepartmentAddress);
                            return classXml.GetXmlString();
                        }
                        else
                        {
                            //结算成功回写
                            XmlElement ResultCode2 = classXml.CreateNode("ResultCode", "0");
                            // Success reply with ResultCode 0. Cost carries the card balance after
                            // the purchase, not the price paid.
                            classXml.SetNodeValue("response", ResultCode2);
                            XmlElement ErrorMsg2 = classXml.CreateNode("ErrorMsg", "成功购买病历本！");
                            classXml.SetNodeValue("response", ErrorMsg2);
                            XmlElement SerNO2 = classXml.CreateNode("SerNO", "");
                            classXml.SetNodeValue("response", SerNO2);
                            XmlElement RegDate2 = classXml.CreateNode("RegDate", "");
                            classXml.SetNodeValue("response", RegDate2);
                            XmlElement PatientName2 = classXml.CreateNode("PatientName", "");
                            classXml.SetNodeValue("response", PatientName2);
                            XmlElement PatientNO2 = classXml.CreateNode("PatientNO", "");
                            classXml.SetNodeValue("response", PatientNO2);
                            XmlElement DoctorID2 = classXml.CreateNode("DoctorID", "");
                            classXml.SetNodeValue("response", DoctorID2);
                            XmlElement DoctortName2 = classXml.CreateNode("DoctortName", "");
                            classXml.SetNodeValue("response", DoctortName2);
                            // balanceSql runs again after the writes. With 20 and 50 unused before
                            // and 30 paid by prepayment, the sum drops from 70 to 40: both old
                            // rows are now flagged used and only the new 40 row counts.
                            DataTable Accountlist2 = ToOracle.ExecuteSqlToDT(balanceSql);
                            if (Accountlist2 != null && Accountlist2.Rows.Count > 0)
                            {
                                XmlElement Cost = classXml.CreateNode("Cost", Accountlist2.Rows[0]["amount"].ToString());
                                classXml.SetNodeValue("response", Cost);
                            }
                            else
                            {
                                // Cost falls back to "0.00" when the balance query returns no
                                // table or no row.
                                XmlElement Cost = classXml.CreateNode("Cost", "0.00");
                                classXml.SetNodeValue("response", Cost);
                            }
                            XmlElement DepartmentID = classXml.CreateNode("DepartmentID", "");
                            classXml.SetNodeValue("response", DepartmentID);
                            XmlElement DepartmentName = classXml.CreateNode("DepartmentName", "");
                            classXml.SetNodeValue("response", DepartmentName);
                            XmlElement DepartmentAddress = classXml.CreateNode("DepartmentAddress", "");
                            classXml.SetNodeValue("response", DepartmentAddress);
                        }
                    }
                    else
                    {
                        // Balance below the amount, or no balance row: the method answers
                        // ResultCode -1 with "卡余额不足" and returns before anything is written.
                        XmlElement ResultCode2 = classXml.CreateNode("ResultCode", "-1");
                        classXml.SetNodeValue("response", ResultCode2);
                        XmlElement ErrorMsg2 = classXml.CreateNode("ErrorMsg", "卡余额不足！");
                        classXml.SetNodeValue("response", ErrorMsg2);
                        XmlElement SerNO2 = classXml.CreateNode("SerNO", "");
                        classXml.SetNodeValue("response", SerNO2);
                        XmlElement RegDate2 = classXml.CreateNode("RegDate", "");
                        classXml.SetNodeValue("response", RegDate2);
                        XmlElement PatientName2 = classXml.CreateNode("PatientName", "");
                        classXml.SetNodeValue("response", PatientName2);
                        XmlElement PatientNO2 = classXml.CreateNode("PatientNO", "");
                        classXml.SetNodeValue("response", PatientNO2);
                        XmlElement DoctorID2 = classXml.CreateNode("DoctorID", "");
                        classXml.SetNodeValue("response", DoctorID2);
                        XmlElement DoctortName2 = classXml.CreateNode("DoctortName", "");
                        classXml.SetNodeValue("response", DoctortName2);
                        XmlElement Cost = classXml.CreateNode("Cost", "");
                        classXml.SetNodeValue("response", Cost);
                        XmlElement DepartmentID = classXml.CreateNode("DepartmentID", "");
                        classXml.SetNodeValue("response", DepartmentID);
                        XmlElement DepartmentName = classXml.CreateNode("DepartmentName", "");
                        classXml.SetNodeValue("response", DepartmentName);
                        XmlElement DepartmentAddress = classXml.CreateNode("DepartmentAddress", "");
                        classXml.SetNodeValue("response", DepartmentAddress);
                        return classXml.GetXmlString();
                    }
                }
                else
                {
                    // No patient and card matched the request. Nothing was written, and the method
                    // falls through to the common return below.
                    XmlElement ResultCode2 = classXml.CreateNode("ResultCode", "-1");
                    classXml.SetNodeValue("response", ResultCode2);
                    XmlElement ErrorMsg2 = classXml.CreateNode("ErrorMsg", "购买病历本失败！");
                    classXml.SetNodeValue("response", ErrorMsg2);
                    XmlElement SerNO2 = classXml.CreateNode("SerNO", "");
                    classXml.SetNodeValue("response", SerNO2);
                    XmlElement RegDate2 = classXml.CreateNode("RegDate", "");
                    classXml.SetNodeValue("response", RegDate2);
                    XmlElement PatientName2 = classXml.CreateNode("PatientName", "");
                    classXml.SetNodeValue("response", PatientName2);
                    XmlElement PatientNO2 = classXml.CreateNode("PatientNO", "");
                    classXml.SetNodeValue("response", PatientNO2);
                    XmlElement DoctorID2 = classXml.CreateNode("DoctorID", "");
                    classXml.SetNodeValue("response", DoctorID2);
                    XmlElement DoctortName2 = classXml.CreateNode("DoctortName", "");
                    classXml.SetNodeValue("response", DoctortName2);
                    XmlElement Cost = classXml.CreateNode("Cost", "");
                    classXml.SetNodeValue("response", Cost);
                    XmlElement DepartmentID = classXml.CreateNode("DepartmentID", "");
                    classXml.SetNodeValue("response", DepartmentID);
                    XmlElement DepartmentName = classXml.CreateNode("DepartmentName", "");
                    classXml.SetNodeValue("response", DepartmentName);
                    XmlElement DepartmentAddress = classXml.CreateNode("DepartmentAddress", "");
                    classXml.SetNodeValue("response", DepartmentAddress);
                }
            }
            catch (Exception ex)
            {
                // Parse errors, the amount check, missing columns and database exceptions all end
                // here. ErrorMsg holds "系统错误：" followed by ex.ToString(), which includes the
                // exception type and stack trace. The method then falls through to the common
                // return.
                XmlElement ResultCode = classXml.CreateNode("ResultCode", "-1");
                classXml.SetNodeValue("response", ResultCode);
                XmlElement ErrorMsg = classXml.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                classXml.SetNodeValue("response", ErrorMsg);
                XmlElement SerNO = classXml.CreateNode("SerNO", "");
                classXml.SetNodeValue("response", SerNO);
                XmlElement RegDate = classXml.CreateNode("RegDate", "");
                classXml.SetNodeValue("response", RegDate);
                XmlElement PatientName = classXml.CreateNode("PatientName", "");
                classXml.SetNodeValue("response", PatientName);
                XmlElement PatientNO = classXml.CreateNode("PatientNO", "");
                classXml.SetNodeValue("response", PatientNO);
                XmlElement DoctorID = classXml.CreateNode("DoctorID", "");
                classXml.SetNodeValue("response", DoctorID);
                XmlElement DoctortName = classXml.CreateNode("DoctortName", "");
                classXml.SetNodeValue("response", DoctortName);
                XmlElement Cost = classXml.CreateNode("Cost", "");
                classXml.SetNodeValue("response", Cost);
                XmlElement DepartmentID = classXml.CreateNode("DepartmentID", "");
                classXml.SetNodeValue("response", DepartmentID);
                XmlElement DepartmentName = classXml.CreateNode("DepartmentName", "");
                classXml.SetNodeValue("response", DepartmentName);
                XmlElement DepartmentAddress = classXml.CreateNode("DepartmentAddress", "");
                classXml.SetNodeValue("response", DepartmentAddress);
            }
            // Reached by the success path, the patient-not-found path and the catch block. The
            // other two failure paths have already returned.
            return classXml.GetXmlString();
        }


        /// <summary>
        /// 积分卡信息查询
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "积分卡信息查询")]
        public string QueryIntegralInfo(string strXML)
        {
            // Builds the integral card reply: ResultCode, ErrorMsg, OwnerName, Scores and Balance,
            // in that order, in every branch.
            ToXML classXml = new ToXML();
            //返回 XML包
            classXml.CreatXml();
            try
            {
                // Request values are read with lowercase "request/" paths, unlike the purchase
                // method.
                ToXML classRecXml = new ToXML();
                //接收XML包
                classRecXml.CreatXml(strXML);
                //外部交易码
                string transCode = classRecXml.GetFirstValue("request/TransCode");
                //卡号
                string cardNO = classRecXml.GetFirstValue("request/CardNO");
                //卡类型Id
                string cardTypeID = classRecXml.GetFirstValue("request/CardTypeID");
                //收费员
                string userID = classRecXml.GetFirstValue("request/UserID");
                string sql = $@"select  sysdate as systemdate from dual";
                // The only database call reads sysdate from dual. Whether a row comes back decides
                // between the success and failure branches.
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sql);

                if (dtTime != null && dtTime.Rows.Count > 0)
                {
                    // In the success branch OwnerName, Scores and Balance are written empty, as in
                    // the other two branches.
                    XmlElement ResultCode = classXml.CreateNode("ResultCode", "0");
                    classXml.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = classXml.CreateNode("ErrorMsg", "积分卡信息查询成功！");
                    classXml.SetNodeValue("response", ErrorMsg);
                    XmlElement OwnerName = classXml.CreateNode("OwnerName", "");
                    classXml.SetNodeValue("response", OwnerName);
                    XmlElement Scores = classXml.CreateNode("Scores", "");
                    classXml.SetNodeValue("response", Scores);
                    XmlElement Balance = classXml.CreateNode("Balance", "");
                    classXml.SetNodeValue("response", Balance);
                }
                else
                {
                    // Failure keeps the same five elements so the reply shape does not depend on
                    // the outcome.
                    XmlElement ResultCode = classXml.CreateNode("ResultCode", "-1");
                    classXml.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = classXml.CreateNode("ErrorMsg", "积分卡信息查询失败！");
                    classXml.SetNodeValue("response", ErrorMsg);
                    XmlElement OwnerName = classXml.CreateNode("OwnerName", "");
                    classXml.SetNodeValue("response", OwnerName);
                    XmlElement Scores = classXml.CreateNode("Scores", "");
                    classXml.SetNodeValue("response", Scores);
                    XmlElement Balance = classXml.CreateNode("Balance", "");
                    classXml.SetNodeValue("response", Balance);
                }
            }
            catch (Exception ex)
            {
                // An exception from parsing or the query is answered with ResultCode -1, the
                // exception text in ErrorMsg, and the same empty fields.
                XmlElement ResultCode = classXml.CreateNode("ResultCode", "-1");
                classXml.SetNodeValue("response", ResultCode);
                XmlElement ErrorMsg = classXml.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                classXml.SetNodeValue("response", ErrorMsg);
                XmlElement OwnerName = classXml.CreateNode("OwnerName", "");
                classXml.SetNodeValue("response", OwnerName);
                XmlElement Scores = classXml.CreateNode("Scores", "");
                classXml.SetNodeValue("response", Scores);
                XmlElement Balance = classXml.CreateNode("Balance", "");
                classXml.SetNodeValue("response", Balance);
            }
            return classXml.GetXmlString();
        }

        /// <summary>
        /// 第三方凭条进行补打
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "第三方凭条补打")]
        public string pay_Print(string strXML)
        {
            // Builds the reprint reply: twelve single-value elements from ResultCode to totCost,
            // then a List of Item elements, in every branch.
            ToXML classXml = new ToXML();
            //返回 XML包
            classXml.CreatXml();
            try
            {
                // Reads the request with lowercase "request/" paths. InvoicesId here is the
                // request value, not the reply element.
                ToXML classRecXml = new ToXML();
                //接收XML包
                classRecXml.CreatXml(strXML);
                //外部交易码
                string transCode = classRecXml.GetFirstValue("request/TransCode");
                //发票号
                string InvoicesId = classRecXml.GetFirstValue("request/InvoicesId");
                //收费员
                string userID = classRecXml.GetFirstValue("request/UserID");
                string sql = $@"select  sysdate as systemdate from dual";
                // The only database call again reads sysdate from dual. Its row count also decides
                // how many Item entries the List gets.
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sql);

                if (dtTime != null && dtTime.Rows.Count > 0)
                {
                    // Success branch. Every element after ErrorMsg is written empty.
                    XmlElement ResultCode = classXml.CreateNode("ResultCode", "0");
                    classXml.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = classXml.CreateNode("ErrorMsg", "第三方凭条补打成功！");
                    classXml.SetNodeValue("response", ErrorMsg);
                    XmlElement Name = classXml.CreateNode("Name", "");
                    classXml.SetNodeValue("response", Name);
                    XmlElement CardNo = classXml.CreateNode("CardNo", "");
                    classXml.SetNodeValue("response", CardNo);
                    XmlElement deptName = classXml.CreateNode("deptName", "");
                    classXml.SetNodeValue("response", deptName);
                    XmlElement doctName = classXml.CreateNode("doctName", "");
                    classXml.SetNodeValue("response", doctName);
                    XmlElement drugWindow = classXml.CreateNode("drugWindow", "");
                    classXml.SetNodeValue("response", drugWindow);
                    // Named InvoicesId2 because InvoicesId already holds the request value; the
                    // element is still called InvoicesId.
                    XmlElement InvoicesId2 = classXml.CreateNode("InvoicesId", "");
                    classXml.SetNodeValue("response", InvoicesId2);
                    XmlElement ownCost = classXml.CreateNode("ownCost", "");
                    classXml.SetNodeValue("response", ownCost);
                    XmlElement pactName = classXml.CreateNode("pactName", "");
                    classXml.SetNodeValue("response", pactName);
                    XmlElement pubCost = classXml.CreateNode("pubCost", "");
                    classXml.SetNodeValue("response", pubCost);
                    XmlElement totCost = classXml.CreateNode("totCost", "");
                    classXml.SetNodeValue("response", totCost);
                    // List is created with no text and filled with its Item children before being
                    // attached. Added after the scalar elements, it comes last in the reply.
                    XmlElement List = classXml.CreateNode("List", null);
                    // One Item per row of dtTime. A sysdate query on dual returns a single row, so
                    // the reply carries one Item with empty ItemId, CateId, CateName, Price and
                    // Num.
                    for (int i = 0; i < dtTime.Rows.Count; i++)
                    {
                        XmlElement Item = classXml.CreateNode("Item", null);

                        XmlElement ItemId = classXml.CreateNode("ItemId", "");
                        Item.AppendChild(ItemId);
                        XmlElement CateId = classXml.CreateNode("CateId", "");
                        Item.AppendChild(CateId);
                        XmlElement CateName = classXml.CreateNode("CateName", "");
                        Item.AppendChild(CateName);
                        XmlElement Price = classXml.CreateNode("Price", "");
                        Item.AppendChild(Price);
                        XmlElement Num = classXml.CreateNode("Num", "");
                        Item.AppendChild(Num);

                        // Each Item is finished with its five children before it is appended to
                        // List.
                        List.AppendChild(Item);
                    }
                    classXml.SetNodeValue("response", List);
                }
                else
                {
                    // The failure branch builds the same shape, including one empty Item, so
                    // callers can parse every reply the same way.
                    XmlElement ResultCode = classXml.CreateNode("ResultCode", "-1");
                    classXml.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = classXml.CreateNode("ErrorMsg", "第三方凭条补打失败！");
                    classXml.SetNodeValue("response", ErrorMsg);
                    XmlElement Name = classXml.CreateNode("Name", "");
                    classXml.SetNodeValue("response", Name);
                    XmlElement CardNo = classXml.CreateNode("CardNo", "");
                    classXml.SetNodeValue("response", CardNo);
                    XmlElement deptName = classXml.CreateNode("deptName", "");
                    classXml.SetNodeValue("response", deptName);
                    XmlElement doctName = classXml.CreateNode("doctName", "");
                    classXml.SetNodeValue("response", doctName);
                    XmlElement drugWindow = classXml.CreateNode("drugWindow", "");
                    classXml.SetNodeValue("response", drugWindow);
                    XmlElement InvoicesId2 = classXml.CreateNode("InvoicesId", "");
                    classXml.SetNodeValue("response", InvoicesId2);
                    XmlElement ownCost = classXml.CreateNode("ownCost", "");
                    classXml.SetNodeValue("response", ownCost);
                    XmlElement pactName = classXml.CreateNode("pactName", "");
                    classXml.SetNodeValue("response", pactName);
                    XmlElement pubCost = classXml.CreateNode("pubCost", "");
                    classXml.SetNodeValue("response", pubCost);
                    XmlElement totCost = classXml.CreateNode("totCost", "");
                    classXml.SetNodeValue("response", totCost);
                    XmlElement List = classXml.CreateNode("List", null);

                    // Without a loop here, exactly one empty Item is added, matching the single
                    // row of the success case.
                    XmlElement Item = classXml.CreateNode("Item", null);

                    XmlElement ItemId = classXml.CreateNode("ItemId", "");
                    Item.AppendChild(ItemId);
                    XmlElement CateId = classXml.CreateNode("CateId", "");
                    Item.AppendChild(CateId);
                    XmlElement CateName = classXml.CreateNode("CateName", "");
                    Item.AppendChild(CateName);
                    XmlElement Price = classXml.CreateNode("Price", "");
                    Item.AppendChild(Price);
                    XmlElement Num = classXml.CreateNode("Num", "");
                    Item.AppendChild(Num);

                    List.AppendChild(Item);
                    classXml.SetNodeValue("response", List);
                }
            }
            catch (Exception ex)
            {
                // The catch block repeats the full shape, with ResultCode -1 and the exception
                // text after "系统错误：".
                XmlElement ResultCode = classXml.CreateNode("ResultCode", "-1");
                classXml.SetNodeValue("response", ResultCode);
                XmlElement ErrorMsg = classXml.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                classXml.SetNodeValue("response", ErrorMsg);
                XmlElement Name = classXml.CreateNode("Name", "");
                classXml.SetNodeValue("response", Name);
                XmlElement CardNo = classXml.CreateNode("CardNo", "");
                classXml.SetNodeValue("response", CardNo);
                XmlElement deptName = classXml.CreateNode("deptName", "");
                classXml.SetNodeValue("response", deptName);
                XmlElement doctName = classXml.CreateNode("doctName", "");
                classXml.SetNodeValue("response", doctName);
                XmlElement drugWindow = classXml.CreateNode("drugWindow", "");
                classXml.SetNodeValue("response", drugWindow);
                // Named InvoicesId here because the request variable of that name belongs to the
                // try block's scope.
                XmlElement InvoicesId = classXml.CreateNode("InvoicesId", "");
                classXml.SetNodeValue("response", InvoicesId);
                XmlElement ownCost = classXml.CreateNode("ownCost", "");
                classXml.SetNodeValue("response", ownCost);
                XmlElement pactName = classXml.CreateNode("pactName", "");
                classXml.SetNodeValue("response", pactName);
                XmlElement pubCost = classXml.CreateNode("pubCost", "");
                classXml.SetNodeValue("response", pubCost);
                XmlElement totCost = classXml.CreateNode("totCost", "");
                classXml.SetNodeValue("response", totCost);
                XmlElement List = classXml.CreateNode("List", null);

                // One empty Item, as in the other two branches.
                XmlElement Item = classXml.CreateNode("Item", null);

                XmlElement ItemId = classXml.CreateNode("ItemId", "");
                Item.AppendChild(ItemId);
                XmlElement CateId = classXml.CreateNode("CateId", "");
                Item.AppendChild(CateId);
                XmlElement CateName = classXml.CreateNode("CateName", "");
                Item.AppendChild(CateName);
                XmlElement Price = classXml.CreateNode("Price", "");
                Item.AppendChild(Price);
                XmlElement Num = classXml.CreateNode("Num", "");
                Item.AppendChild(Num);

                List.AppendChild(Item);
                classXml.SetNodeValue("response", List);
            }
            // Common return for all three branches of pay_Print.
            return classXml.GetXmlString();
        }


    }
}
