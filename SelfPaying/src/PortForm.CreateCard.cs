/*
 * Registers a self-paying patient's card from an XML request and answers with an XML response.
 * CreateCardInfo reads the Request fields and looks for an existing pat_card_memo row by card
 * number, ID number and name. A matched patient who already has an active medical_card_memo row
 * gets -1 with the current prepayment balance. A matched patient without one gets only a new card
 * row. An unmatched patient gets new patient, index and card rows under a sequence-generated ID.
 * Payment rows are queued in both cases, all queued inserts run in one ExecuteSqlIn call, and the
 * balance is then re-read for the response.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using System.Xml;
using DataModel.EnumModel;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        /// 建立患者档案信息
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "建立患者档案信息")]
        public string CreateCardInfo(string strXML)
        {
            // The response document is created outside the try, so the catch block can still fill
            // it and the shared log and return at the end always have a document to serialize.
            ToXML objXML = new ToXML();
            objXML.CreatXml();
            string strResultXml;
            try
            {
                ToXML objPaamterXML = new ToXML();
                // A malformed request throws here and is answered by the outer catch with
                // ResultCode -1; nothing has been written to the database at that point.
                objPaamterXML.CreatXml(strXML);
                string strTransCode = objPaamterXML.GetFirstValue("Request/TransCode");
                string strCardTypeID = objPaamterXML.GetFirstValue("Request/CardTypeID");
                // int.Parse throws on a missing or non-numeric CardTypeID, which goes to the
                // catch. A number with no matching enum member makes Enum.GetName return null, and
                // that null is what later goes into every CARD_TYPE column.
                string strCardTypeValue = Enum.GetName(typeof(clsEnum.CardTypeID), int.Parse(strCardTypeID));
                string strCardNO = objPaamterXML.GetFirstValue("Request/CardNO");
                string strPatientName = objPaamterXML.GetFirstValue("Request/PatientName");
                string strPatientSexID = objPaamterXML.GetFirstValue("Request/PatientSexID");
                // Same conversion as the card type: a non-numeric sex ID throws, and an unmatched
                // number yields null for the SEX columns.
                string strPatientSexValue = Enum.GetName(typeof(clsEnum.PersonSexID), int.Parse(strPatientSexID));
                string strBirthday = objPaamterXML.GetFirstValue("Request/Birthday");
                string strPatientAge = objPaamterXML.GetFirstValue("Request/PatientAge");
                string strIDCardNO = objPaamterXML.GetFirstValue("Request/IDCardNO");
                string strAddress = objPaamterXML.GetFirstValue("Request/Address");
                string strMobile = objPaamterXML.GetFirstValue("Request/Mobile");
                string strPassword = objPaamterXML.GetFirstValue("Request/Password");
                string strUserID = objPaamterXML.GetFirstValue("Request/UserID");
                string strAmount = objPaamterXML.GetFirstValue("Request/Amount");
                string strIsFormal = objPaamterXML.GetFirstValue("Request/IsFormal");
                string strPersonType = objPaamterXML.GetFirstValue("Request/PersonType");
                string strTranSerialNO = objPaamterXML.GetFirstValue("Request/TranSerialNO");

                // Every INSERT built below is only appended here and runs later in the single
                // ExecuteSqlIn call. Any exception thrown while building them (a bad amount, a
                // short POSTransNo) therefore leaves no rows written.
                List<string> lstSql = new List<string>();
                ToOraclSql bllOracl = new ToOraclSql();
                // Collects each generated receipt number followed by a comma and is returned as
                // TranSerialNO. For example, two payments give "ZZ000123,ZZ000124,", trailing
                // comma included.
                string strTransSerialNum = "";
                // The patient ID used by the final balance query and the response. The
                // existing-patient branch sets it from pat_card_memo, and the new-patient branch
                // sets it from the sequence.
                string strPatientNumber = "";
                // A patient counts as existing only when card number, ID number and name all match
                // one row. A difference in any of the three leads to the new-patient branch and a
                // fresh patient ID.
                string strSql = "SELECT  *  FROM pat_card_memo   where card_no='" + EscapeSqlLiteral(strCardNO) + "' and id_no='" + EscapeSqlLiteral(strIDCardNO) + "' and name='" + EscapeSqlLiteral(strPatientName) + "'";

                DataTable dt = ToOracle.ExecuteSqlToDT(strSql);

                // The first matching row is taken as the patient; any further matches are ignored.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Looks for a card row with ACCOUNT_STATUS '0', the same status the inserts
                    // below write, so a patient whose card was already created through this method
                    // is turned away.
                    string strSqlMedical = "select  * from medical_card_memo  where patient_id='" +
                                           dt.Rows[0]["patient_id"] + "'  AND ACCOUNT_STATUS='0'";
                    DataTable dtMedical = ToOracle.ExecuteSqlToDT(strSqlMedical);
                    // Only this case returns early. A matched patient with no active card falls
                    // through and gets a new card row.
                    if (dtMedical != null && dtMedical.Rows.Count > 0)
                    {
                        // Without GROUP BY these aggregates always produce exactly one row. With
                        // no receipts, amount and transact_date are NULL, and ToString() on them
                        // gives empty strings. The concatenated rcpt_no column is selected but not
                        // read.
                        string strBalanceSql = @"select max(patient_id) patient_id, wm_concat(t.rcpt_no) rcpt_no,
                                                sum(amount) amount,max(transact_date) transact_date   from  prepayment_rcpt t
                                                 where patient_id = '" +
                                            dtMedical.Rows[0]["patient_id"] + "'";
                        DataTable dtBalance = ToOracle.ExecuteSqlToDT(strBalanceSql);
                        // Safe to index because the aggregate query above yields a single row
                        // whenever it succeeds.
                        DataRow dr = dtBalance.Rows[0];
                        // The duplicate answer carries ResultCode -1 but still returns the
                        // existing patient ID and the summed balance, so callers can continue with
                        // that patient.
                        XmlElement objElement = objXML.CreateNode("ResultCode", "-1");
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("ErrorMsg", "当前卡号和身份证已经建立过档案，无需再次简历档案信息!");
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("PatientID", dtMedical.Rows[0]["patient_id"].ToString());
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("TranSerialNO", "");
                        objXML.SetNodeValue("response", objElement);
                        // An empty date gives an empty TranTime; otherwise it is reformatted as
                        // yyyy-MM-dd HH:mm:ss. Unlike the success path, a parse failure here is
                        // not caught locally and turns the whole answer into the catch's
                        // system-error response.
                        objElement = objXML.CreateNode("TranTime", dr["transact_date"].ToString().Length == 0 ? "" :
                            DateTime.Parse(dr["transact_date"].ToString())
                                .ToString("yyyy-MM-dd HH:mm:ss"));
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("Balance", dr["amount"].ToString());
                        objXML.SetNodeValue("response", objElement);
                        strResultXml = objXML.GetXmlString();
                        // This early return skips the common log and return at the end of the
                        // method, so it logs by itself, with the password masked.
                        AddLog.AddTxt("接口名称：CheckCardPassword入参：" + MaskPassword(strXML) + "出参：" + strResultXml, "接口出入参", "Log");
                        return strResultXml;
                    }

                    // From here the matched patient keeps the ID already in pat_card_memo. Only a
                    // medical_card_memo row and the payment rows are added; pat_card_memo and
                    // pat_master_index are not touched in this branch.
                    strPatientNumber = dt.Rows[0]["PATIENT_ID"].ToString();
                    // The builder created before the lookup is used for this first table. Each
                    // later table gets a new ToOraclSql instance before its columns are set.
                    bllOracl.SetTableName("medical_card_memo");
                    bllOracl.SetInsert("PATIENT_ID", dt.Rows[0]["PATIENT_ID"].ToString(), "0");
                    bllOracl.SetInsert("CARD_NO", strCardNO, "0");
                    bllOracl.SetInsert("CARD_TYPE", strCardTypeValue, "0");
                    bllOracl.SetInsert("EXPIRATION_DATE", "TO_DATE('2099-01-01','yyyy-MM-dd')",
                        "2");
                    bllOracl.SetInsert("ACCOUNT_STATUS", "0", "0");
                    bllOracl.SetInsert("ALERGY_DRUGS", "", "0");
                    bllOracl.SetInsert("DIAG1", "", "0");
                    bllOracl.SetInsert("DIAG2", "", "0");
                    bllOracl.SetInsert("DIAG3", "", "0");
                    bllOracl.SetInsert("BLOOD_TYPE", "", "0");
                    bllOracl.SetInsert("ACCOUNT_PWD", "", "0");
                    bllOracl.SetInsert("RCPT_NO", "", "0");
                    bllOracl.SetInsert("FLAG", "", "0");
                    bllOracl.SetInsert("OPERATOR_NO", strUserID, "0");
                    bllOracl.SetInsert("OPERATE_DATE", "sysdate", "2");
                    // The card starts with CARD_MONEY 0.00. Money paid in this request is recorded
                    // as prepayment_rcpt rows, not on the card row.
                    bllOracl.SetInsert("CARD_MONEY", "0.00", "0");
                    bllOracl.SetInsert("PSW", "", "1");
                    // GetInsert produces the statement text from the columns set above; it is
                    // queued here, not executed.
                    lstSql.Add(bllOracl.GetInsert());

                    // GetNodes fills objNodes with every Request/List node. Each one is one
                    // payment and yields one prepayment_rcpt row plus an optional extension row.
                    // With no List nodes, only the card row is queued.
                    objPaamterXML.GetNodes("Request/List");
                    foreach (XmlNode node in objPaamterXML.objNodes)
                    {
                        string strPayTypeID = "";
                        string strModeName = "";
                        string strOpenBank = "";
                        string strOpenAccount = "";
                        string strPOSTransNo = "";
                        string strPayAmount = "";
                        // The payment fields are the children of the first child node of each List
                        // element. A List with no child makes this line throw, and the request
                        // goes to the catch. Unknown element names are ignored, and absent fields
                        // stay empty strings.
                        foreach (XmlNode nodePay in node.ChildNodes[0].ChildNodes)
                        {
                            switch (nodePay.Name)
                            {
                                case "PayTypeID":
                                    // InnerXml returns markup, so escaped characters such as &amp;
                                    // stay in their escaped form in the stored values.
                                    strPayTypeID = nodePay.InnerXml;
                                    break;
                                case "PayModeName":
                                    strModeName = nodePay.InnerXml;
                                    break;
                                case "OpenBank":
                                    strOpenBank = nodePay.InnerXml;
                                    break;
                                case "OpenAccount":
                                    strOpenAccount = nodePay.InnerXml;
                                    break;
                                case "POSTransNo":
                                    strPOSTransNo = nodePay.InnerXml;
                                    break;
                                case "Amount":
                                    strPayAmount = nodePay.InnerXml;
                                    break;
                            }
                        }

                        string strPayType = "";
                        // PayTypeID "0" to "7" each map to a fixed PAY_WAY label. Any other value,
                        // or a missing one, leaves PAY_WAY empty rather than failing.
                        switch (strPayTypeID)
                        {
                            case "0":
                                strPayType = "自现金";
                                break;
                            case "1":
                                strPayType = "自银行卡";
                                break;
                            case "2":
                                strPayType = "自预交金";
                                break;
                            case "3":
                                strPayType = "自消费卡";
                                break;
                            case "4":
                                strPayType = "自三方";
                                break;
                            case "5":
                                strPayType = "自医保";
                                break;
                            case "6":
                                strPayType = "自支付宝";
                                break;
                            case "7":
                                strPayType = "自微信";
                                break;
                        }

                        bllOracl = new ToOraclSql();
                        bllOracl.SetTableName("prepayment_rcpt");
                        bllOracl.SetInsert("PATIENT_ID", dt.Rows[0]["PATIENT_ID"].ToString(), "0");
                        // Receipt numbers come from the same sq_patid sequence as patient IDs,
                        // padded to 6 digits and prefixed "ZZ"; a sequence value of 123 gives
                        // "ZZ000123". The sequence is advanced by this query right away, before
                        // the batch runs.
                        string strRcptNumSql = @"SELECT  LPAD(TO_CHAR(sq_patid.nextval),6,'0') ORDERNUM FROM DUAL ";
                        DataTable dtRcptNum = ToOracle.ExecuteSqlToDT(strRcptNumSql);
                        bllOracl.SetInsert("RCPT_NO", "ZZ" + dtRcptNum.Rows[0]["ORDERNUM"], "0");
                        // The same receipt number is used for RCPT_NO, the extension row keys and
                        // the TranSerialNO list, which keeps the three consistent.
                        strTransSerialNum += "ZZ" + dtRcptNum.Rows[0]["ORDERNUM"] + ",";
                        // The amount is passed on as the request's text; it is only parsed below
                        // to choose the transaction type.
                        bllOracl.SetInsert("AMOUNT", strPayAmount, "0");
                        bllOracl.SetInsert("PAY_WAY", strPayType, "0");
                        bllOracl.SetInsert("BANK", strOpenBank, "0");
                        bllOracl.SetInsert("CHECK_NO", "", "0");
                        // decimal.Parse uses the server's current culture and throws on an empty
                        // or non-numeric Amount, which sends the whole request to the catch with
                        // nothing written. A positive amount selects the first label and zero or a
                        // negative amount the second; for example "50.00" takes the first and
                        // "-20" the second.
                        if (decimal.Parse(strPayAmount) > 0)
                        {
                            bllOracl.SetInsert("TRANSACT_TYPE", "交款", "0");
                        }
                        else
                        {
                            bllOracl.SetInsert("TRANSACT_TYPE", "结算", "0");
                        }
                        bllOracl.SetInsert("TRANSACT_DATE", "sysdate", "2");
                        bllOracl.SetInsert("OPERATOR_NO", strUserID, "0");
                        bllOracl.SetInsert("REFUNDED_RCPT_NO", "", "0");
                        bllOracl.SetInsert("ACCT_NO", "", "0");
                        bllOracl.SetInsert("ADDR", "", "0");
                        bllOracl.SetInsert("CHECK_DIV", "", "0");
                        bllOracl.SetInsert("BANK_CODE", "", "0");
                        bllOracl.SetInsert("VISIT_ID", "0", "0");
                        bllOracl.SetInsert("SETTLED_NO", "", "0");
                        bllOracl.SetInsert("USED_RCPT_NO", "", "0");
                        bllOracl.SetInsert("USED_FLAG", "0", "0");
                        bllOracl.SetInsert("BANK_AUOUNT_NO", "", "0");
                        bllOracl.SetInsert("INVOICE_NO", "", "0");
                        bllOracl.SetInsert("SERIAL_NO", "", "0");
                        bllOracl.SetInsert("SETTLED_PRE_NO", "", "0");
                        bllOracl.SetInsert("SETTLE_BALANCE", "", "0");
                        bllOracl.SetInsert("WX_ORDER_NO", "", "0");
                        // CARD_NO links the receipt to the card from the request.
                        bllOracl.SetInsert("CARD_NO", strCardNO, "1");
                        lstSql.Add(bllOracl.GetInsert());

                        // An extension row is added only when POSTransNo is non-empty. Its
                        // pipe-separated fields are spread over columns according to the first
                        // field.
                        if (strPOSTransNo.Length > 0)
                        {
                            bllOracl = new ToOraclSql();
                            bllOracl.SetTableName("prepayment_rcpt_extend1");

                            string[] strResultList = strPOSTransNo.Split('|');
                            // A first field of "0" needs at least 3 fields and fills the PRE1_WX_*
                            // columns, with field 0 written both as the type and as PRE1_WX_NO.
                            // Any other first field needs at least 8 fields, for example
                            // "1|pos|batch|ref|term|biz|date|time". Fewer fields throw
                            // IndexOutOfRangeException, which the catch answers.
                            if (strResultList[0].Equals("0"))
                            {
                                bllOracl.SetInsert("PRE1_TYPE", strResultList[0], "0");
                                bllOracl.SetInsert("PRE1_WX_NO", strResultList[0], "0");
                                bllOracl.SetInsert("PRE1_WX_INDENT_NO", strResultList[1], "0");
                                bllOracl.SetInsert("PRE1_WX_SERIAL_NO", strResultList[2], "0");
                            }
                            else
                            {
                                bllOracl.SetInsert("PRE1_TYPE", strResultList[0], "0");
                                bllOracl.SetInsert("PRE1_POS_NO", strResultList[1], "0");
                                bllOracl.SetInsert("PRE1_BATCH_NO", strResultList[2], "0");
                                bllOracl.SetInsert("PRE1_REFERENCE_NO", strResultList[3], "0");
                                bllOracl.SetInsert("PRE1_POS_TERMINAL_NO", strResultList[4], "0");
                                bllOracl.SetInsert("PRE1_BUSINESS_NO", strResultList[5], "0");
                                bllOracl.SetInsert("PRE1_DATE", strResultList[6], "0");
                                bllOracl.SetInsert("PRE1_TIME", strResultList[7], "0");
                            }

                            // The extension row is keyed by the receipt number generated for this
                            // payment, in both PRE1_RCPT_NO and PRE1_ID, which ties it to the
                            // prepayment_rcpt row just queued.
                            bllOracl.SetInsert("PRE1_RCPT_NO", "ZZ" + dtRcptNum.Rows[0]["ORDERNUM"], "0");
                            bllOracl.SetInsert("PRE1_ID", "ZZ" + dtRcptNum.Rows[0]["ORDERNUM"], "1");
                            lstSql.Add(bllOracl.GetInsert());
                        }
                    }
                }
                else
                {
                    // A new patient ID is the next sq_patid value, padded to 8 digits and prefixed
                    // "Z"; for example 4567 gives "Z00004567". Every new row in this branch uses
                    // it.
                    string strPatientNumSql = @"SELECT  LPAD(TO_CHAR(sq_patid.nextval),8,'0') ORDERNUM FROM DUAL  ";

                    DataTable dtPatientNum = ToOracle.ExecuteSqlToDT(strPatientNumSql);

                    bllOracl = new ToOraclSql();
                    // The pat_card_memo row holds the identity data from the request, with fixed
                    // identity and charge-type labels and sysdate as EXPIRATION_DATE.
                    bllOracl.SetTableName("pat_card_memo");
                    bllOracl.SetInsert("PATIENT_ID", "Z" + dtPatientNum.Rows[0]["ORDERNUM"], "0");
                    strPatientNumber = "Z" + dtPatientNum.Rows[0]["ORDERNUM"];
                    bllOracl.SetInsert("CARD_NO", strCardNO, "0");
                    bllOracl.SetInsert("CARD_TYPE", strCardTypeValue, "0");
                    bllOracl.SetInsert("EXPIRATION_DATE", "sysdate", "2");
                    bllOracl.SetInsert("NAME", strPatientName, "0");
                    bllOracl.SetInsert("SEX", strPatientSexValue, "0");
                    // Birthday goes into an Oracle to_date expression with a yyyy-mm-dd mask. A
                    // value in another form is only rejected when the batch executes, not here.
                    bllOracl.SetInsert("DATE_OF_BIRTH",
                        "to_date('" + EscapeSqlLiteral(strBirthday) + "','yyyy-mm-dd')", "2");
                    bllOracl.SetInsert("NATION", "", "0");
                    bllOracl.SetInsert("ID_NO", strIDCardNO, "0");
                    bllOracl.SetInsert("IDENTITY", "一般人员", "0");
                    bllOracl.SetInsert("CHARGE_TYPE", "自费", "0");
                    bllOracl.SetInsert("FLAG", "", "0");
                    bllOracl.SetInsert("OPERATOR", strUserID, "0");
                    bllOracl.SetInsert("PHONE_NUMBER", strMobile, "1");
                    lstSql.Add(bllOracl.GetInsert());

                    bllOracl = new ToOraclSql();
                    // The patient index row uses the same ID as pat_card_memo. The mobile number
                    // is stored in next_of_kin_phone here, but in PHONE_NUMBER in pat_card_memo.
                    bllOracl.SetTableName("pat_master_index");
                    bllOracl.SetInsert("patient_id", "Z" + dtPatientNum.Rows[0]["ORDERNUM"], "0");
                    bllOracl.SetInsert("name", strPatientName, "0");
                    bllOracl.SetInsert("next_of_kin_phone", strMobile, "0");
                    bllOracl.SetInsert("sex", strPatientSexValue, "0");
                    bllOracl.SetInsert("date_of_birth",
                        "to_date('" + EscapeSqlLiteral(strBirthday) + "','yyyy-mm-dd')", "2");
                    bllOracl.SetInsert("id_no", strIDCardNO, "0");
                    bllOracl.SetInsert("identity", "一般人员", "0");
                    bllOracl.SetInsert("charge_type", "自费", "0");
                    // create_date comes from the web server clock, while the other tables use the
                    // database's sysdate. In this format string "/" is the current culture's date
                    // separator; Oracle's to_date outside FX mode accepts any punctuation there
                    // against the dash mask.
                    bllOracl.SetInsert("create_date",
                        "to_date('" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") +
                        "','yyyy-mm-dd hh24:mi:ss')", "3");
                    lstSql.Add(bllOracl.GetInsert());

                    bllOracl = new ToOraclSql();
                    // The card row has the same column set as in the existing-patient branch,
                    // keyed by the new ID.
                    bllOracl.SetTableName("medical_card_memo");
                    bllOracl.SetInsert("PATIENT_ID", "Z" + dtPatientNum.Rows[0]["ORDERNUM"], "0");
                    bllOracl.SetInsert("CARD_NO", strCardNO, "0");
                    bllOracl.SetInsert("CARD_TYPE", strCardTypeValue, "0");
                    bllOracl.SetInsert("EXPIRATION_DATE", "TO_DATE('2099-01-01','yyyy-MM-dd')",
                        "2");
                    bllOracl.SetInsert("ACCOUNT_STATUS", "0", "0");
                    bllOracl.SetInsert("ALERGY_DRUGS", "", "0");
                    bllOracl.SetInsert("DIAG1", "", "0");
                    bllOracl.SetInsert("DIAG2", "", "0");
                    bllOracl.SetInsert("DIAG3", "", "0");
                    bllOracl.SetInsert("BLOOD_TYPE", "", "0");
                    bllOracl.SetInsert("ACCOUNT_PWD", "", "0");
                    bllOracl.SetInsert("RCPT_NO", "", "0");
                    bllOracl.SetInsert("FLAG", "", "0");
                    bllOracl.SetInsert("OPERATOR_NO", strUserID, "0");
                    bllOracl.SetInsert("OPERATE_DATE", "sysdate", "2");
                    bllOracl.SetInsert("CARD_MONEY", "0.00", "0");
                    bllOracl.SetInsert("PSW", "", "1");
                    lstSql.Add(bllOracl.GetInsert());

                    // Same payment handling as the existing-patient branch: same field parsing,
                    // same label mapping, same amount rules and POSTransNo rules. The only
                    // difference is that PATIENT_ID is the new Z-prefixed ID.
                    objPaamterXML.GetNodes("Request/List");
                    foreach (XmlNode node in objPaamterXML.objNodes)
                    {
                        string strPayTypeID = "";
                        string strModeName = "";
                        string strOpenBank = "";
                        string strOpenAccount = "";
                        string strPOSTransNo = "";
                        string strPayAmount = "";
                        foreach (XmlNode nodePay in node.ChildNodes[0].ChildNodes)
                        {
                            switch (nodePay.Name)
                            {
                                case "PayTypeID":
                                    strPayTypeID = nodePay.InnerXml;
                                    break;
                                case "PayModeName":
                                    strModeName = nodePay.InnerXml;
                                    break;
                                case "OpenBank":
                                    strOpenBank = nodePay.InnerXml;
                                    break;
                                case "OpenAccount":
                                    strOpenAccount = nodePay.InnerXml;
                                    break;
                                case "POSTransNo":
                                    strPOSTransNo = nodePay.InnerXml;
                                    break;
                                case "Amount":
                                    strPayAmount = nodePay.InnerXml;
                                    break;
                            }
                        }

                        string strPayType = "";
                        switch (strPayTypeID)
                        {
                            case "0":
                                strPayType = "自现金";
                                break;
                            case "1":
                                strPayType = "自银行卡";
                                break;
                            case "2":
                                strPayType = "自预交金";
                                break;
                            case "3":
                                strPayType = "自消费卡";
                                break;
                            case "4":
                                strPayType = "自三方";
                                break;
                            case "5":
                                strPayType = "自医保";
                                break;
                            case "6":
                                strPayType = "自支付宝";
                                break;
                            case "7":
                                strPayType = "自微信";
                                break;
                        }

                        bllOracl = new ToOraclSql();
                        bllOracl.SetTableName("prepayment_rcpt");
                        // The receipt is attached to the patient ID generated above.
                        bllOracl.SetInsert("PATIENT_ID", "Z" + dtPatientNum.Rows[0]["ORDERNUM"], "0");
                        string strRcptNumSql = @"SELECT  LPAD(TO_CHAR(sq_patid.nextval),6,'0') ORDERNUM FROM DUAL ";
                        // A second sequence draw per payment, so one new patient with two payments
                        // advances sq_patid three times.
                        DataTable dtRcptNum = ToOracle.ExecuteSqlToDT(strRcptNumSql);
                        bllOracl.SetInsert("RCPT_NO", "ZZ" + dtRcptNum.Rows[0]["ORDERNUM"], "0");
                        strTransSerialNum += "ZZ" + dtRcptNum.Rows[0]["ORDERNUM"] + ",";
                        bllOracl.SetInsert("AMOUNT", strPayAmount, "0");
                        bllOracl.SetInsert("PAY_WAY", strPayType, "0");
                        bllOracl.SetInsert("BANK", strOpenBank, "0");
                        bllOracl.SetInsert("CHECK_NO", "", "0");
                        if (decimal.Parse(strPayAmount) > 0)
                        {
                            bllOracl.SetInsert("TRANSACT_TYPE", "交款", "0");
                        }
                        else
                        {
                            bllOracl.SetInsert("TRANSACT_TYPE", "结算", "0");
                        }
                        bllOracl.SetInsert("TRANSACT_DATE", "sysdate", "2");
                        bllOracl.SetInsert("OPERATOR_NO", strUserID, "0");
                        bllOracl.SetInsert("REFUNDED_RCPT_NO", "", "0");
                        bllOracl.SetInsert("ACCT_NO", "", "0");
                        bllOracl.SetInsert("ADDR", "", "0");
                        bllOracl.SetInsert("CHECK_DIV", "", "0");
                        bllOracl.SetInsert("BANK_CODE", "", "0");
                        bllOracl.SetInsert("VISIT_ID", "0", "0");
                        bllOracl.SetInsert("SETTLED_NO", "", "0");
                        bllOracl.SetInsert("USED_RCPT_NO", "", "0");
                        bllOracl.SetInsert("USED_FLAG", "0", "0");
                        bllOracl.SetInsert("BANK_AUOUNT_NO", "", "0");
                        bllOracl.SetInsert("INVOICE_NO", "", "0");
                        bllOracl.SetInsert("SERIAL_NO", "", "0");
                        bllOracl.SetInsert("SETTLED_PRE_NO", "", "0");
                        bllOracl.SetInsert("SETTLE_BALANCE", "", "0");
                        bllOracl.SetInsert("WX_ORDER_NO", "", "0");
                        bllOracl.SetInsert("CARD_NO", strCardNO, "1");
                        lstSql.Add(bllOracl.GetInsert());

                        if (strPOSTransNo.Length > 0)
                        {
                            bllOracl = new ToOraclSql();
                            bllOracl.SetTableName("prepayment_rcpt_extend1");

                            string[] strResultList = strPOSTransNo.Split('|');
                            if (strResultList[0].Equals("0"))
                            {
                                bllOracl.SetInsert("PRE1_TYPE", strResultList[0], "0");
                                bllOracl.SetInsert("PRE1_WX_NO", strResultList[0], "0");
                                bllOracl.SetInsert("PRE1_WX_INDENT_NO", strResultList[1], "0");
                                bllOracl.SetInsert("PRE1_WX_SERIAL_NO", strResultList[2], "0");
                            }
                            else
                            {
                                bllOracl.SetInsert("PRE1_TYPE", strResultList[0], "0");
                                bllOracl.SetInsert("PRE1_POS_NO", strResultList[1], "0");
                                bllOracl.SetInsert("PRE1_BATCH_NO", strResultList[2], "0");
                                bllOracl.SetInsert("PRE1_REFERENCE_NO", strResultList[3], "0");
                                bllOracl.SetInsert("PRE1_POS_TERMINAL_NO", strResultList[4], "0");
                                bllOracl.SetInsert("PRE1_BUSINESS_NO", strResultList[5], "0");
                                bllOracl.SetInsert("PRE1_DATE", strResultList[6], "0");
                                bllOracl.SetInsert("PRE1_TIME", strResultList[7], "0");
                            }
                            bllOracl.SetInsert("PRE1_RCPT_NO", "ZZ" + dtRcptNum.Rows[0]["ORDERNUM"], "0");
                            bllOracl.SetInsert("PRE1_ID", "ZZ" + dtRcptNum.Rows[0]["ORDERNUM"], "1");
                            lstSql.Add(bllOracl.GetInsert());
                        }
                    }
                }

                // The whole list runs through one ToOracleObj connection, opened by InitDB before
                // and closed by CloseDB after; the next line decides success from the returned
                // count.
                ToOracleObj objToOracleObj = new ToOracleObj();
                objToOracleObj.InitDB();
                int intSuss = objToOracleObj.ExecuteSqlIn(lstSql);
                objToOracleObj.CloseDB();
                // A non-negative result counts as success; a negative one gives the failure
                // response below.
                if (intSuss >= 0)
                {
                    // The balance is re-read after the inserts, so it includes the payments just
                    // written, plus any earlier receipts of an existing patient.
                    string strBalanceSql = @"select max(patient_id) patient_id, wm_concat(t.rcpt_no) rcpt_no,
                                                sum(amount) amount,max(transact_date) transact_date   from  prepayment_rcpt t
                                                 where patient_id = '" + strPatientNumber + "'";
                    DataTable dtBalance = ToOracle.ExecuteSqlToDT(strBalanceSql);

                    // With the aggregate query this is the normal path. The else branch answers
                    // with a zero balance when no table or no row comes back.
                    if (dtBalance != null && dtBalance.Rows.Count > 0)
                    {
                        DataRow dr = dtBalance.Rows[0];
                        XmlElement objElement = objXML.CreateNode("ResultCode", "0");
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("ErrorMsg", "成功建立患者档案信息，当前建立的患者索引为以返回数据为标准！");
                        objXML.SetNodeValue("response", objElement);
                        // PatientID is the database ID actually used, either reused or newly
                        // generated, which is why the message tells callers to rely on the
                        // returned value.
                        objElement = objXML.CreateNode("PatientID", strPatientNumber);
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("TranSerialNO", strTransSerialNum);
                        objXML.SetNodeValue("response", objElement);
                        // The date is parsed under its own try here because the inserts have
                        // already committed, so a formatting problem only empties TranTime instead
                        // of reporting a failure.
                        if (dr["transact_date"].ToString().Length > 0)
                        {
                            try
                            {
                                objElement = objXML.CreateNode("TranTime",
                                    DateTime.Parse(dr["transact_date"].ToString())
                                        .ToString("yyyy-MM-dd HH:mm:ss"));
                                objXML.SetNodeValue("response", objElement);
                            }
                            catch (Exception e)
                            {
                                objElement = objXML.CreateNode("TranTime", "");
                                objXML.SetNodeValue("response", objElement);
                            }
                        }
                        else
                        {
                            objElement = objXML.CreateNode("TranTime", "");
                            objXML.SetNodeValue("response", objElement);
                        }
                        // An empty string when the patient has no receipts, since SUM over no rows
                        // is NULL.
                        objElement = objXML.CreateNode("Balance", dr["amount"].ToString());
                        objXML.SetNodeValue("response", objElement);
                    }
                    else
                    {
                        // Still reports success with ResultCode 0, because the inserts succeeded
                        // even though the balance could not be read.
                        XmlElement objElement = objXML.CreateNode("ResultCode", "0");
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("ErrorMsg", "成功建立患者档案信息，当前建立的患者索引为以返回数据为标准！");
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("PatientID", strPatientNumber);
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("TranSerialNO", strTransSerialNum);
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("TranTime", "");
                        objXML.SetNodeValue("response", objElement);
                        objElement = objXML.CreateNode("Balance", "0.00");
                        objXML.SetNodeValue("response", objElement);
                    }
                }
                else
                {
                    // Every response field is present but empty, so callers see the same element
                    // set on success and failure.
                    XmlElement objElement = objXML.CreateNode("ResultCode", "-1");
                    objXML.SetNodeValue("response", objElement);
                    objElement = objXML.CreateNode("ErrorMsg", "建立患者档案信息失败!");
                    objXML.SetNodeValue("response", objElement);
                    objElement = objXML.CreateNode("PatientID", "");
                    objXML.SetNodeValue("response", objElement);
                    objElement = objXML.CreateNode("TranSerialNO", "");
                    objXML.SetNodeValue("response", objElement);
                    objElement = objXML.CreateNode("TranTime", "");
                    objXML.SetNodeValue("response", objElement);
                    objElement = objXML.CreateNode("Balance", "");
                    objXML.SetNodeValue("response", objElement);
                }
            }
            catch (Exception e)
            {
                // Exception.ToString includes the exception type, message and stack trace, and all
                // of it goes into ErrorMsg.
                XmlElement objElement = objXML.CreateNode("ResultCode", "-1");
                objXML.SetNodeValue("response", objElement);
                objElement = objXML.CreateNode("ErrorMsg", "系统异常：" + e.ToString());
                objXML.SetNodeValue("response", objElement);
                objElement = objXML.CreateNode("PatientID", "");
                objXML.SetNodeValue("response", objElement);
                objElement = objXML.CreateNode("TranSerialNO", "");
                objXML.SetNodeValue("response", objElement);
                objElement = objXML.CreateNode("TranTime", "");
                objXML.SetNodeValue("response", objElement);
                objElement = objXML.CreateNode("Balance", "");
                objXML.SetNodeValue("response", objElement);
            }
            // The common exit for every path except the duplicate-card early return. The request
            // is logged with its password masked.
            strResultXml = objXML.GetXmlString();
            AddLog.AddTxt("接口名称：CreateCardInfo入参：" + MaskPassword(strXML) + "出参：" + strResultXml, "接口出入参", "Log");
            return strResultXml;
        }



        /// <summary>
        /// 建立患者档案信息
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "建立患者档案信息")]
        public string DoCreateCardNO(string strXML)
        {
            // Returns a card number only after confirming that a query against the database
            // succeeds. The CardNO value is a fixed string rather than one drawn from the
            // database.
            ToXML objXML = new ToXML();
            objXML.CreatXml();
            try
            {
                ToXML objPaamterXML = new ToXML();
                objPaamterXML.CreatXml(strXML);
                // These paths use a lowercase "request" root, unlike CreateCardInfo's "Request";
                // XPath is case-sensitive, so a request shaped for the other method would not
                // match.
                string strTransCode = objPaamterXML.GetFirstValue("request/TransCode");
                string strUserID = objPaamterXML.GetFirstValue("request/UserID");


                // Only the presence of a row is checked; the sysdate value itself is not used in
                // the response.
                string strSql = @"select  sysdate as systemdate from dual";

                DataTable dt = ToOracle.ExecuteSqlToDT(strSql);

                // Any returned row gives ResultCode 0 with the fixed CardNO; a null table or no
                // rows gives -1 with an empty CardNO.
                if (dt != null && dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    XmlElement objElement = objXML.CreateNode("ResultCode", "0");
                    objXML.SetNodeValue("response", objElement);
                    objElement = objXML.CreateNode("ErrorMsg", "成功获取诊疗卡号！");
                    objXML.SetNodeValue("response", objElement);
                    objElement = objXML.CreateNode("CardNO", "00000000");
                    objXML.SetNodeValue("response", objElement);
                }
                else
                {
                    XmlElement objElement = objXML.CreateNode("ResultCode", "-1");
                    objXML.SetNodeValue("response", objElement);
                    objElement = objXML.CreateNode("ErrorMsg", "获取诊疗卡号失败（当前无可用诊疗卡）！");
                    objXML.SetNodeValue("response", objElement);
                    objElement = objXML.CreateNode("CardNO", "");
                    objXML.SetNodeValue("response", objElement);
                }
            }
            catch (Exception e)
            {
                // A database or parse exception is answered with -1, the full exception text and
                // an empty CardNO.
                XmlElement objElement = objXML.CreateNode("ResultCode", "-1");
                objXML.SetNodeValue("response", objElement);
                objElement = objXML.CreateNode("ErrorMsg", "系统异常：" + e.ToString());
                objXML.SetNodeValue("response", objElement);
                objElement = objXML.CreateNode("CardNO", "");
                objXML.SetNodeValue("response", objElement);
            }
            // Logs the request and response, then serializes the response again for the return
            // value.
            AddLog.AddTxt("接口名称：DoCreateCardNO入参：" + strXML + "出参：" + objXML.GetXmlString(), "接口出入参", "Log");
            return objXML.GetXmlString();
        }

        /// <summary>
        /// Masks password values in request XML before it is logged. Null or empty input is
        /// returned unchanged. The lazy .*? masks each Password element separately instead of
        /// everything between the first opening tag and the last closing tag. Singleline lets a
        /// value span line breaks, and IgnoreCase also matches lowercase tags. For example
        /// "&lt;Password&gt;1234&lt;/Password&gt;" becomes "&lt;Password&gt;***&lt;/Password&gt;".
        /// </summary>
        private static string MaskPassword(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return xml;
            }
            return Regex.Replace(xml, "<Password>.*?</Password>", "<Password>***</Password>",
                RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }
    }
}
