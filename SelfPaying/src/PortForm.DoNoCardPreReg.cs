/*
 * Books a patient without a card into a clinic session from an XML request and answers with an XML
 * reply. It reads the date, clinic label, period and patient from the request. It then checks, in
 * order, that the label maps to a department, that a schedule row exists, that the registration
 * limit is not reached, that the session is not 停诊, that the patient exists and that the
 * appointment limit is not reached, and it stops with a ResultCode -1 reply at the first check
 * that fails. On success it queues an insert into clinic_master, an increment of the schedule's
 * appointment count and an insert into TB_RegistrationResolve, and runs them through one
 * ToOracleObj call. It then reads the new visit back to fill the reply with visit, doctor,
 * department and prepaid balance. One reply document, mytoXmlD, is shared by every path including
 * the exception handler, and most paths log the request with MaskPassword applied next to the
 * reply.
 */
using DataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Web.Services;
using System.Web.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using SystemModel.DisposeModel;
using System.Text.RegularExpressions;
namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {

        #region 【3.3.1】无卡预约挂号3031
        /// <summary>
        /// Web method taking the whole request as one XML string and returning the reply as an XML
        /// string. An exception raised inside the try below becomes a ResultCode -1 reply instead
        /// of reaching the caller.
        /// </summary>
        [WebMethod(Description = "无卡预约挂号3031")]
        public string DoNoCardPreReg(string strXML) {
            // The reply document is created before the try so that the catch block can still write
            // into it. Every branch appends its nodes to the response element of this same
            // document, so a later path adds to whatever nodes an earlier step already appended.
            ToXML mytoXmlD = new ToXML();
            mytoXmlD.CreatXml();

            string strReturn;
            try
            {
                ToXML mytoXml = new ToXML();
                // Parses the incoming request into a separate document from the reply. If parsing
                // throws, control goes straight to the catch block.
                mytoXml.CreatXml(strXML);
                //是否能从body先取得信息
                #region 取body的值
                string strTransCode = mytoXml.GetFirstValue("Request/TransCode");
                // Request fields are read by path under the Request root. Of these, the date,
                // clinic label, period, patient ID, user ID and card number feed the queries, the
                // insert and the balance lookup below.
                string strDate = mytoXml.GetFirstValue("Request/Date");
                string strLabel = mytoXml.GetFirstValue("Request/Label");
                string strDesc = mytoXml.GetFirstValue("Request/Desc");
                string strPatientID = mytoXml.GetFirstValue("Request/PatientID");
                string strCardTypeID = mytoXml.GetFirstValue("Request/CardTypeID");
                string strCardNO = mytoXml.GetFirstValue("Request/CardNO");
                string strPassword = mytoXml.GetFirstValue("Request/Password");
                string strDoctorID = mytoXml.GetFirstValue("Request/DoctorID");
                string strUserID = mytoXml.GetFirstValue("Request/UserID");
                string strTimeRange = mytoXml.GetFirstValue("Request/TimeRange");
                string strdoctorRegNO = mytoXml.GetFirstValue("Request/doctorRegNO");
                string strSIPatientInfo = mytoXml.GetFirstValue("Request/SITransInfo/SIPatientInfo");
                string strSIInputInfo = mytoXml.GetFirstValue("Request/SITransInfo/SIInputInfo");
                string strSIOutput = mytoXml.GetFirstValue("Request/SITransInfo/SIOutput");
                //付费方式 自助机为线上
                string type = "线上";
                // visit_noT receives the sequence value drawn further down. The readback query
                // after the write matches on it, so it must hold that value before the write runs.
                string visit_noT = "0";
                string patient_idT = "";
                decimal totalfee;
                totalfee = 0.00M;
                #endregion
                // Running total of the registration and consultation prices, parsed as float. It
                // stays 0 unless a matching price row is found and its price parses, and it is
                // written to clinic_charge.
                float numberfee = 0;
                // Reads the schedule row for the requested date, clinic label and period, with
                // each request value passed through EscapeSqlLiteral before concatenation. Its
                // emptiness is tested only after the department lookup, which has to succeed
                // before the price query can use CLINIC_TYPE.
                string str1 = " select * from clinic_for_regist " +
                                 " where clinic_date=to_date('" + EscapeSqlLiteral(strDate) + "','yyyy-mm-dd') and clinic_label='"
                                 + EscapeSqlLiteral(strLabel) + "' and time_desc='" + EscapeSqlLiteral(strDesc) + "'";
                DataTable dt1 = ToOracle.ExecuteSqlToDT(str1);
                // Joins the clinic label's index entry to its department. Only the first row is
                // used later, for CLINIC_TYPE, clinic_dept and doctor, so extra rows for the same
                // label are ignored.
                string sqlq0 = @"  select * from  CLINIC_INDEX a left join DEPT_DICT b
                            on(a.clinic_dept = b.dept_code)
                            where clinic_label = '" + EscapeSqlLiteral(strLabel) + @"'";
                DataTable dt0 = ToOracle.ExecuteSqlToDT(sqlq0);

                // Without an index row there is no clinic type to price. The request is refused
                // with ResultCode -1, an error message and every other reply field blank, and the
                // method logs and returns at once.
                if (dt0 == null || dt0.Rows.Count <= 0)
                {

                    XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "-1");
                    mytoXmlD.SetNodeValue("response", resultCode);
                    XmlElement errorMsg = mytoXmlD.CreateNode("ErrorMsg", "未查询到有效科室，不允许挂号！");
                    mytoXmlD.SetNodeValue("response", errorMsg);
                    XmlElement TranSerialNO = mytoXmlD.CreateNode("TranSerialNO", "");
                    mytoXmlD.SetNodeValue("response", TranSerialNO);
                    XmlElement RegFlow = mytoXmlD.CreateNode("RegFlow", "");
                    mytoXmlD.SetNodeValue("response", RegFlow);
                    XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", "");
                    mytoXmlD.SetNodeValue("response", DoctorID);
                    XmlElement SeeTime = mytoXmlD.CreateNode("SeeTime", "");
                    mytoXmlD.SetNodeValue("response", SeeTime);
                    XmlElement SeeNO = mytoXmlD.CreateNode("SeeNO", "");
                    mytoXmlD.SetNodeValue("response", SeeNO);
                    XmlElement RegType = mytoXmlD.CreateNode("RegType", "");
                    mytoXmlD.SetNodeValue("response", RegType);
                    XmlElement PatientName = mytoXmlD.CreateNode("PatientName", "");
                    mytoXmlD.SetNodeValue("response", PatientName);
                    XmlElement PatientID = mytoXmlD.CreateNode("PatientID", "");
                    mytoXmlD.SetNodeValue("response", PatientID);
                    XmlElement FeeType = mytoXmlD.CreateNode("FeeType", "");
                    mytoXmlD.SetNodeValue("response", FeeType);
                    XmlElement FeeItem = mytoXmlD.CreateNode("FeeItem", "");
                    mytoXmlD.SetNodeValue("response", FeeItem);
                    XmlElement DepartmentName = mytoXmlD.CreateNode("DepartmentName", "");
                    mytoXmlD.SetNodeValue("response", DepartmentName);
                    XmlElement DepartmentAddress = mytoXmlD.CreateNode("DepartmentAddress", "");
                    mytoXmlD.SetNodeValue("response", DepartmentAddress);
                    XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                    mytoXmlD.SetNodeValue("response", DoctorName);
                    strReturn = mytoXmlD.GetXmlString();
                    AddLog.AddTxt("接口名称：DoNoCardPreReg入参：" + MaskPassword(strXML) + "出参：" + strReturn, "接口出入参", "Log");
                    return strReturn;
                }
                // Looks up the price items for the department's clinic type, keeping only rows
                // whose stop_date is null. The result is filtered in memory further down by
                // charge_item, once for 挂号费 and once for 诊疗费.
                string sqlq2 = @"SELECT  B.PRICE,A.CHARGE_ITEM,A.CLINIC_TYPE FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(dt0.Rows[0]["CLINIC_TYPE"].ToString()) + @"' 
                            and stop_date is null";
                DataTable dt2 = ToOracle.ExecuteSqlToDT(sqlq2);
                // An empty schedule result skips every remaining check and the write. Control
                // falls to the final else, which answers 预约挂号失败 and is logged at the common exit.
                if (dt1 != null && dt1.Rows.Count > 0)
                {
                    //返回值

                    if (dt1.Rows[0]["registration_limits"] != null && dt1.Rows[0]["registration_limits"].ToString().Length > 0)
                    {
                        // The registration limit check runs only when registration_limits holds a
                        // value, and a blank registration_num counts as 0. Example: with limit 30
                        // and 30 already registered the request is refused, while 29 passes. A
                        // non-numeric value makes int.Parse throw, and the catch block then
                        // answers with a 系统错误 reply.
                        string registrationNum = dt1.Rows[0]["registration_num"].ToString();
                        if (string.IsNullOrWhiteSpace(registrationNum)) registrationNum = "0";
                        if (int.Parse(registrationNum) >= int.Parse(dt1.Rows[0]["registration_limits"].ToString()))
                        {
                            // Refusal for a full session. Besides the fields of the department
                            // refusal, this reply also carries an empty Balance element.
                            XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "-1");
                            mytoXmlD.SetNodeValue("response", resultCode);
                            XmlElement errorMsg = mytoXmlD.CreateNode("ErrorMsg", "当前已经超过限号了，不允许继续挂号！");
                            mytoXmlD.SetNodeValue("response", errorMsg);
                            XmlElement TranSerialNO = mytoXmlD.CreateNode("TranSerialNO", "");
                            mytoXmlD.SetNodeValue("response", TranSerialNO);
                            XmlElement RegFlow = mytoXmlD.CreateNode("RegFlow", "");
                            mytoXmlD.SetNodeValue("response", RegFlow);
                            XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", "");
                            mytoXmlD.SetNodeValue("response", DoctorID);
                            XmlElement SeeTime = mytoXmlD.CreateNode("SeeTime", "");
                            mytoXmlD.SetNodeValue("response", SeeTime);
                            XmlElement SeeNO = mytoXmlD.CreateNode("SeeNO", "");
                            mytoXmlD.SetNodeValue("response", SeeNO);
                            XmlElement RegType = mytoXmlD.CreateNode("RegType", "");
                            mytoXmlD.SetNodeValue("response", RegType);
                            XmlElement PatientName = mytoXmlD.CreateNode("PatientName", "");
                            mytoXmlD.SetNodeValue("response", PatientName);
                            XmlElement PatientID = mytoXmlD.CreateNode("PatientID", "");
                            mytoXmlD.SetNodeValue("response", PatientID);
                            XmlElement FeeType = mytoXmlD.CreateNode("FeeType", "");
                            mytoXmlD.SetNodeValue("response", FeeType);
                            XmlElement FeeItem = mytoXmlD.CreateNode("FeeItem", "");
                            mytoXmlD.SetNodeValue("response", FeeItem);
                            XmlElement DepartmentName = mytoXmlD.CreateNode("DepartmentName", "");
                            mytoXmlD.SetNodeValue("response", DepartmentName);
                            XmlElement DepartmentAddress = mytoXmlD.CreateNode("DepartmentAddress", "");
                            mytoXmlD.SetNodeValue("response", DepartmentAddress);
                            XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                            mytoXmlD.SetNodeValue("response", DoctorName);
                            XmlElement Balance = mytoXmlD.CreateNode("Balance", "");
                            mytoXmlD.SetNodeValue("response", Balance);
                            strReturn = mytoXmlD.GetXmlString();
                            AddLog.AddTxt("接口名称：DoPreReg入参：" + MaskPassword(strXML) + "出参：" + mytoXmlD.GetXmlString(), "接口出入参", "Log");
                            return strReturn;
                        }
                    }
                    // Because the schedule query filters on time_desc, this matches when the
                    // requested period is itself the 停诊 entry, and such a session cannot be
                    // booked.
                    if (dt1.Rows[0]["TIME_DESC"].ToString().Equals("停诊")) {
                        XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "-1");
                        mytoXmlD.SetNodeValue("response", resultCode);
                        XmlElement errorMsg = mytoXmlD.CreateNode("ErrorMsg", "当前该号源已经停诊，不允许挂号！");
                        mytoXmlD.SetNodeValue("response", errorMsg);
                        XmlElement TranSerialNO = mytoXmlD.CreateNode("TranSerialNO", "");
                        mytoXmlD.SetNodeValue("response", TranSerialNO);
                        XmlElement RegFlow = mytoXmlD.CreateNode("RegFlow", "");
                        mytoXmlD.SetNodeValue("response", RegFlow);
                        XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", "");
                        mytoXmlD.SetNodeValue("response", DoctorID);
                        XmlElement SeeTime = mytoXmlD.CreateNode("SeeTime", "");
                        mytoXmlD.SetNodeValue("response", SeeTime);
                        XmlElement SeeNO = mytoXmlD.CreateNode("SeeNO", "");
                        mytoXmlD.SetNodeValue("response", SeeNO);
                        XmlElement RegType = mytoXmlD.CreateNode("RegType", "");
                        mytoXmlD.SetNodeValue("response", RegType);
                        XmlElement PatientName = mytoXmlD.CreateNode("PatientName", "");
                        mytoXmlD.SetNodeValue("response", PatientName);
                        XmlElement PatientID = mytoXmlD.CreateNode("PatientID", "");
                        mytoXmlD.SetNodeValue("response", PatientID);
                        XmlElement FeeType = mytoXmlD.CreateNode("FeeType", "");
                        mytoXmlD.SetNodeValue("response", FeeType);
                        XmlElement FeeItem = mytoXmlD.CreateNode("FeeItem", "");
                        mytoXmlD.SetNodeValue("response", FeeItem);
                        XmlElement DepartmentName = mytoXmlD.CreateNode("DepartmentName", "");
                        mytoXmlD.SetNodeValue("response", DepartmentName);
                        XmlElement DepartmentAddress = mytoXmlD.CreateNode("DepartmentAddress", "");
                        mytoXmlD.SetNodeValue("response", DepartmentAddress);
                        XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                        mytoXmlD.SetNodeValue("response", DoctorName);
                        XmlElement Balance = mytoXmlD.CreateNode("Balance", "");
                        mytoXmlD.SetNodeValue("response", Balance);
                        strReturn = mytoXmlD.GetXmlString();

                        AddLog.AddTxt("接口名称：DoPreReg入参：" + MaskPassword(strXML) + "出参：" + mytoXmlD.GetXmlString(), "接口出入参", "Log");
                        return strReturn;
                    }
                    // The patient must have a pat_card_memo row. Its first row supplies name, sex,
                    // date of birth and charge type for the insert, and a missing row refuses with
                    // 没有查询到患者信息.
                    string str = "select  * from pat_card_memo  where patient_id='" + EscapeSqlLiteral(strPatientID) + "'";
                    DataTable dtt = ToOracle.ExecuteSqlToDT(str);
                    if (dtt == null || dtt.Rows.Count <= 0)
                    {

                        XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "-1");
                        mytoXmlD.SetNodeValue("response", resultCode);
                        XmlElement errorMsg = mytoXmlD.CreateNode("ErrorMsg", "没有查询到患者信息，不允许挂号！");
                        mytoXmlD.SetNodeValue("response", errorMsg);
                        XmlElement TranSerialNO = mytoXmlD.CreateNode("TranSerialNO", "");
                        mytoXmlD.SetNodeValue("response", TranSerialNO);
                        XmlElement RegFlow = mytoXmlD.CreateNode("RegFlow", "");
                        mytoXmlD.SetNodeValue("response", RegFlow);
                        XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", "");
                        mytoXmlD.SetNodeValue("response", DoctorID);
                        XmlElement SeeTime = mytoXmlD.CreateNode("SeeTime", "");
                        mytoXmlD.SetNodeValue("response", SeeTime);
                        XmlElement SeeNO = mytoXmlD.CreateNode("SeeNO", "");
                        mytoXmlD.SetNodeValue("response", SeeNO);
                        XmlElement RegType = mytoXmlD.CreateNode("RegType", "");
                        mytoXmlD.SetNodeValue("response", RegType);
                        XmlElement PatientName = mytoXmlD.CreateNode("PatientName", "");
                        mytoXmlD.SetNodeValue("response", PatientName);
                        XmlElement PatientID = mytoXmlD.CreateNode("PatientID", "");
                        mytoXmlD.SetNodeValue("response", PatientID);
                        XmlElement FeeType = mytoXmlD.CreateNode("FeeType", "");
                        mytoXmlD.SetNodeValue("response", FeeType);
                        XmlElement FeeItem = mytoXmlD.CreateNode("FeeItem", "");
                        mytoXmlD.SetNodeValue("response", FeeItem);
                        XmlElement DepartmentName = mytoXmlD.CreateNode("DepartmentName", "");
                        mytoXmlD.SetNodeValue("response", DepartmentName);
                        XmlElement DepartmentAddress = mytoXmlD.CreateNode("DepartmentAddress", "");
                        mytoXmlD.SetNodeValue("response", DepartmentAddress);
                        XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                        mytoXmlD.SetNodeValue("response", DoctorName);
                        XmlElement Balance = mytoXmlD.CreateNode("Balance", "");
                        mytoXmlD.SetNodeValue("response", Balance);
                        strReturn = mytoXmlD.GetXmlString();

                        AddLog.AddTxt("接口名称：DoPreReg入参：" + MaskPassword(strXML) + "出参：" + mytoXmlD.GetXmlString(), "接口出入参", "Log");
                        return strReturn;
                    }

                    // Builds the clinic_master insert column by column. The third argument is 2
                    // for the to_date expressions and the sequence number, and 0 for plain text
                    // values.
                    ToOraclSql insertSql = new ToOraclSql();

                    insertSql.SetTableName("clinic_master");
                    insertSql.SetInsert("visit_date", "to_date('" + EscapeSqlLiteral(strDate) + "','YYYY/MM/DD')", "2");
                    // Draws the next number from the outpadm.visit_no sequence before the
                    // appointment check runs. The same value is used for visit_no, the CLINIC_NO
                    // suffix, the TB_RegistrationResolve row and the readback query. A call that
                    // the appointment check refuses later still consumes the value, so visit
                    // numbers can have gaps.
                    string str3 = "select outpadm.visit_no.nextval  visit_no1 from dual";
                    DataTable dt3 = ToOracle.ExecuteSqlToDT(str3);
                    visit_noT = dt3.Rows[0]["visit_no1"].ToString();
                    insertSql.SetInsert("visit_no", visit_noT, "2");
                    insertSql.SetInsert("clinic_label", strLabel, "0");
                    insertSql.SetInsert("visit_time_desc", strDesc, "0");
                    // The visit's serial number is the schedule row's current_no as read by the
                    // first query.
                    insertSql.SetInsert("serial_no", dt1.Rows[0]["current_no"].ToString(), "0");
                    insertSql.SetInsert("patient_id", strPatientID, "0");
                    insertSql.SetInsert("name", dtt.Rows[0]["name"].ToString(), "0");
                    insertSql.SetInsert("name_phonetic", "", "0");
                    insertSql.SetInsert("sex", dtt.Rows[0]["sex"].ToString(), "0");
                    // Age is worked out by GetAge from the parsed date of birth. An empty or
                    // unparseable date, or any other exception in this step, stores age 0 instead
                    // of failing the registration.
                    int age = 0;
                    try
                    {
                        age = GetAge(DateTime.Parse(dtt.Rows[0]["date_of_birth"].ToString()));
                    }
                    catch (Exception)
                    {
                        age = 0;
                    }
                    insertSql.SetInsert("age", age.ToString(), "0");
                    // identity, name_phonetic, insurance_no and first_visit_indicator are fixed
                    // literals and are not taken from the request or the patient row.
                    insertSql.SetInsert("identity", "一般人员", "0");
                    insertSql.SetInsert("charge_type", dtt.Rows[0]["charge_type"].ToString(), "0");

                    insertSql.SetInsert("insurance_no", "", "0");
                    // Clinic type, department and doctor come from the first CLINIC_INDEX row for
                    // the label, not from the request's DoctorID.
                    insertSql.SetInsert("clinic_type", dt0.Rows[0]["CLINIC_TYPE"].ToString(), "0");
                    insertSql.SetInsert("first_visit_indicator", "1", "0");
                    insertSql.SetInsert("visit_dept", dt0.Rows[0]["clinic_dept"].ToString(), "0");
                    insertSql.SetInsert("doctor", dt0.Rows[0]["doctor"].ToString(), "0");
                    // registering_date is the server's current time, formatted by GetNowDate and
                    // turned back into a date with a matching to_date mask.
                    insertSql.SetInsert("registering_date", "to_date('" + GetNowDate("yyyy/MM/dd HH:mm:ss") + "','yyyy/mm/dd hh24:mi:ss')", "2");
                    //注册费
                    DataRow[] drs = dt2.Select(" charge_item='挂号费' ");
                    // temp accumulates the prices, and numberfee is copied from it after each fee
                    // step so it holds the sum so far. Example: 挂号费 5.00 and 诊疗费 10.00 give 5,
                    // then 15, so clinic_charge is written as 15.
                    float temp = 0f;
                    if (drs != null && drs.Length > 0)
                    {
                        // regist_fee receives the price text exactly as read. If that text fails
                        // to parse as float, the catch adds nothing, so regist_fee keeps the raw
                        // text while the total leaves it out.
                        insertSql.SetInsert("regist_fee", drs[0]["price"].ToString(), "0");
                        try
                        {
                            temp += float.Parse(drs[0]["price"].ToString());
                            numberfee = temp;
                            string price1 = drs[0]["price"].ToString();
                        }
                        catch (Exception)
                        {
                            temp += 0f;
                            numberfee = temp;
                        }
                    }
                    else
                    {
                        // Without a registration fee row, regist_fee is written as 0.00 and the
                        // running total is left unchanged.
                        insertSql.SetInsert("regist_fee", "0.00", "0");
                    }



                    //诊疗费
                    DataRow[] drs1 = dt2.Select(" charge_item='诊疗费' ");
                    // The consultation fee gets the same handling and adds to the same total. A
                    // missing row writes clinic_fee 0.00.
                    if (drs1 != null && drs1.Length > 0)
                    {
                        insertSql.SetInsert("clinic_fee", drs1[0]["price"].ToString(), "0");
                        try
                        {
                            temp += float.Parse(drs1[0]["price"].ToString());
                            numberfee = temp;
                            string price1 = drs1[0]["price"].ToString();
                        }
                        catch (Exception)
                        {
                            temp += 0f;
                            numberfee = temp;
                        }
                    }
                    else
                    {
                        insertSql.SetInsert("clinic_fee", "0.00", "0");
                    }

                    // The visit is stored with registration_status 0, other_fee 0.00 and zero
                    // fund, cash and self-pay amounts. Only clinic_charge carries the computed
                    // total.
                    insertSql.SetInsert("registration_status", "0", "0");
                    insertSql.SetInsert("other_fee", "0.00", "0");
                    // float.ToString drops trailing zeros, so a total of 15 is written as 15 and
                    // not 15.00, and 0 is written as 0.
                    insertSql.SetInsert("clinic_charge", numberfee.ToString(), "0");
                    // CLINIC_NO is the request date as yyyyMMdd followed by the sequence value
                    // left-padded with zeros to four digits. Example: visit number 37 gives the
                    // eight date digits then 0037. A value of 12345 is appended unchanged, so the
                    // length is not fixed. DateTime.Parse throws on an unreadable date, which ends
                    // in the catch block.
                    string clinic_no = DateTime.Parse(strDate).ToString("yyyyMMdd") + dt3.Rows[0]["visit_no1"].ToString().PadLeft(4, '0');
                    insertSql.SetInsert("CLINIC_NO", clinic_no, "0");
                    // The request's UserID is recorded as operator. PAY_WAY takes the fixed type
                    // value set near the top, and mode_code and the source columns are fixed
                    // literals.
                    insertSql.SetInsert("operator", strUserID, "0");
                    insertSql.SetInsert("mode_code", "Z", "0");
                    insertSql.SetInsert("card_name", "", "0");
                    insertSql.SetInsert("mr_provided_indicator", "0", "0");
                    insertSql.SetInsert("patient_source", "无", "0");
                    insertSql.SetInsert("media_source", "无", "0");

                    insertSql.SetInsert("clinic_self", "1", "0");
                    insertSql.SetInsert("PAY_WAY", type, "0");
                    insertSql.SetInsert("trade_no", "", "0");
                    insertSql.SetInsert("fund_fee", "0.00", "0");
                    insertSql.SetInsert("cash_fee", "0.00", "0");
                    insertSql.SetInsert("self_fee", "0.00", "0");
                    insertSql.SetInsert("insur_flag", "0", "0");
                    // Finds the highest serial_no_actual already stored for the same date, label
                    // and period and adds one, giving the next actual serial number.
                    string sqle = "select max(serial_no_actual)+1 aa from clinic_master  where visit_date=to_date('" + EscapeSqlLiteral(strDate) + @"','yyyy/mm/dd')
                    and clinic_label = '" + EscapeSqlLiteral(strLabel) + "' and visit_time_desc = '" + EscapeSqlLiteral(strDesc) + @"'";
                    DataTable dte = ToOracle.ExecuteSqlToDT(sqle);
                    // Only a booking for the server's current date gets an actual serial number.
                    // The request date and today are compared as yyyy-MM-dd strings, and a booking
                    // for any other day writes an empty value.
                    if (DateTime.Parse(strDate).ToString("yyyy-MM-dd").Equals(DateTime.Now.ToString("yyyy-MM-dd")))
                    {
                        if (dte != null && dte.Rows.Count > 0)
                        {
                            // max over no rows yields null, which reads back as an empty string,
                            // so the first booking of the day for this session starts at 1.
                            // Otherwise the stored maximum plus one is used: a maximum of 4 gives
                            // 5.
                            if (dte.Rows[0]["aa"].ToString().Equals(""))
                            {
                                insertSql.SetInsert("serial_no_actual", "1", "1");
                            }
                            else
                            {
                                insertSql.SetInsert("serial_no_actual", dte.Rows[0]["aa"].ToString(), "1");
                            }
                        }
                        else
                        {
                            // A missing result table is treated like no earlier booking and also
                            // starts at 1.
                            insertSql.SetInsert("serial_no_actual", "1", "1");
                        }
                    }
                    else
                    {
                        insertSql.SetInsert("serial_no_actual", "", "1");
                    }


                    // Statements are collected in order: the clinic_master insert first, then the
                    // appointment counter update, then the TB_RegistrationResolve insert. All
                    // three are handed to one ExecuteSqlIn call, and nothing is written to the
                    // database before that call.
                    List<string> listsql = new List<string>();
                    listsql.Add(insertSql.GetInsert());

                    // Reads the schedule row again, just before the counter update is queued, to
                    // compare APPOINTMENT_NUM against APPOINTMENT_LIMITS.
                    string sqlq1 = @"select *
                  from clinic_for_regist
                 where clinic_date = to_date('" + EscapeSqlLiteral(strDate) + @"', 'yyyy/mm/dd')
                   and clinic_label = '" + EscapeSqlLiteral(strLabel) + @"'
                   and time_desc = '" + EscapeSqlLiteral(strDesc) + @"'";
                    DataTable dt11 = ToOracle.ExecuteSqlToDT(sqlq1);
                    if (dt11 != null && dt11.Rows.Count > 0)
                    {


                        string appointmentLimits = dt11.Rows[0]["APPOINTMENT_LIMITS"].ToString();
                        string appointmentNum = dt11.Rows[0]["APPOINTMENT_NUM"].ToString();
                        if (string.IsNullOrWhiteSpace(appointmentNum)) appointmentNum = "0";
                        // A blank limit means there is no appointment cap. Otherwise the limit
                        // must be strictly greater than the current count, with a blank count read
                        // as 0. Example: limit 10 with count 9 queues the update that makes it 10,
                        // while count 10 is refused. Non-numeric text makes int.Parse throw into
                        // the catch block.
                        if (string.IsNullOrWhiteSpace(appointmentLimits) || int.Parse(appointmentLimits) > int.Parse(appointmentNum))
                        {
                            // nvl turns a null APPOINTMENT_NUM into 0 before adding one, so the
                            // first booking sets it to 1. The update is only queued here and runs
                            // together with the inserts when the list executes.
                            listsql.Add(@"update clinic_for_regist set APPOINTMENT_NUM=nvl(APPOINTMENT_NUM,0)+1 
                    where  clinic_date = to_date('" + EscapeSqlLiteral(strDate) + @"', 'YYYY-MM-DD')
                    AND CLINIC_LABEL = '" + EscapeSqlLiteral(strLabel) + "' AND TIME_DESC = '" + EscapeSqlLiteral(strDesc) + "'");
                        }
                        else
                        {
                            // This refusal returns its reply directly, without the logging done at
                            // the common exit.
                            XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "-1");
                            mytoXmlD.SetNodeValue("response", resultCode);
                            XmlElement errorMsg = mytoXmlD.CreateNode("ErrorMsg", "超出该排班预约数目，不允许挂号！");
                            mytoXmlD.SetNodeValue("response", errorMsg);
                            XmlElement TranSerialNO = mytoXmlD.CreateNode("TranSerialNO", "");
                            mytoXmlD.SetNodeValue("response", TranSerialNO);
                            XmlElement RegFlow = mytoXmlD.CreateNode("RegFlow", "");
                            mytoXmlD.SetNodeValue("response", RegFlow);
                            XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", "");
                            mytoXmlD.SetNodeValue("response", DoctorID);
                            XmlElement SeeTime = mytoXmlD.CreateNode("SeeTime", "");
                            mytoXmlD.SetNodeValue("response", SeeTime);
                            XmlElement SeeNO = mytoXmlD.CreateNode("SeeNO", "");
                            mytoXmlD.SetNodeValue("response", SeeNO);
                            XmlElement RegType = mytoXmlD.CreateNode("RegType", "");
                            mytoXmlD.SetNodeValue("response", RegType);
                            XmlElement PatientName = mytoXmlD.CreateNode("PatientName", "");
                            mytoXmlD.SetNodeValue("response", PatientName);
                            XmlElement PatientID = mytoXmlD.CreateNode("PatientID", "");
                            mytoXmlD.SetNodeValue("response", PatientID);
                            XmlElement FeeType = mytoXmlD.CreateNode("FeeType", "");
                            mytoXmlD.SetNodeValue("response", FeeType);
                            XmlElement FeeItem = mytoXmlD.CreateNode("FeeItem", "");
                            mytoXmlD.SetNodeValue("response", FeeItem);
                            XmlElement DepartmentName = mytoXmlD.CreateNode("DepartmentName", "");
                            mytoXmlD.SetNodeValue("response", DepartmentName);
                            XmlElement DepartmentAddress = mytoXmlD.CreateNode("DepartmentAddress", "");
                            mytoXmlD.SetNodeValue("response", DepartmentAddress);
                            XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                            mytoXmlD.SetNodeValue("response", DoctorName);
                            return mytoXmlD.GetXmlString();
                        }
                    }
                    else
                    {
                        // An empty second read of the schedule refuses with 未找到排班信息, and this
                        // reply is also returned without the final log entry.
                        XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "-1");
                        mytoXmlD.SetNodeValue("response", resultCode);
                        XmlElement errorMsg = mytoXmlD.CreateNode("ErrorMsg", "未找到排班信息不允许预约！");
                        mytoXmlD.SetNodeValue("response", errorMsg);
                        XmlElement TranSerialNO = mytoXmlD.CreateNode("TranSerialNO", "");
                        mytoXmlD.SetNodeValue("response", TranSerialNO);
                        XmlElement RegFlow = mytoXmlD.CreateNode("RegFlow", "");
                        mytoXmlD.SetNodeValue("response", RegFlow);
                        XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", "");
                        mytoXmlD.SetNodeValue("response", DoctorID);
                        XmlElement SeeTime = mytoXmlD.CreateNode("SeeTime", "");
                        mytoXmlD.SetNodeValue("response", SeeTime);
                        XmlElement SeeNO = mytoXmlD.CreateNode("SeeNO", "");
                        mytoXmlD.SetNodeValue("response", SeeNO);
                        XmlElement RegType = mytoXmlD.CreateNode("RegType", "");
                        mytoXmlD.SetNodeValue("response", RegType);
                        XmlElement PatientName = mytoXmlD.CreateNode("PatientName", "");
                        mytoXmlD.SetNodeValue("response", PatientName);
                        XmlElement PatientID = mytoXmlD.CreateNode("PatientID", "");
                        mytoXmlD.SetNodeValue("response", PatientID);
                        XmlElement FeeType = mytoXmlD.CreateNode("FeeType", "");
                        mytoXmlD.SetNodeValue("response", FeeType);
                        XmlElement FeeItem = mytoXmlD.CreateNode("FeeItem", "");
                        mytoXmlD.SetNodeValue("response", FeeItem);
                        XmlElement DepartmentName = mytoXmlD.CreateNode("DepartmentName", "");
                        mytoXmlD.SetNodeValue("response", DepartmentName);
                        XmlElement DepartmentAddress = mytoXmlD.CreateNode("DepartmentAddress", "");
                        mytoXmlD.SetNodeValue("response", DepartmentAddress);
                        XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                        mytoXmlD.SetNodeValue("response", DoctorName);

                        return mytoXmlD.GetXmlString();
                    }

                    //插入clinicResolve表优化挂号，加快查询速度
                    insertSql = new ToOraclSql();
                    // The second insert, into TB_RegistrationResolve, stores the visit date, an
                    // hour range derived from the period and the visit number from the sequence,
                    // which links it to the clinic_master row.
                    insertSql.SetTableName("TB_RegistrationResolve");
                    insertSql.SetInsert("VISIT_DATE", "to_date('" + EscapeSqlLiteral(strDate) + "','YYYY/MM/DD')", "2");
                    // Maps the period name to an hour range. An empty or 空 period stores empty
                    // text, and a period not listed here adds no VISIT_TEXT column at all.
                    // Example: 上午 stores 7:00-12:00 and 下午 stores 14:00-17:00.
                    switch (strDesc)
                    {
                        case "":
                        case "空":
                            insertSql.SetInsert("VISIT_TEXT", "", "0");
                            break;
                        case "昼夜":
                            insertSql.SetInsert("VISIT_TEXT", "7:00-24:00", "0");
                            break;
                        case "上午":
                            insertSql.SetInsert("VISIT_TEXT", "7:00-12:00", "0");
                            break;
                        case "白天":
                            insertSql.SetInsert("VISIT_TEXT", "7:00-17:00", "0");
                            break;
                        case "下午":
                            insertSql.SetInsert("VISIT_TEXT", "14:00-17:00", "0");
                            break;
                        case "停诊":
                            insertSql.SetInsert("VISIT_TEXT", "0:00-0:00", "0");
                            break;
                    }

                    // VISIT_NO uses third argument 1, the same flag used for serial_no_actual
                    // above, and the same sequence value as clinic_master.visit_no.
                    insertSql.SetInsert("VISIT_NO", dt3.Rows[0]["visit_no1"].ToString(), "1");
                    listsql.Add(insertSql.GetInsert());

                    ToOracleObj helper = new ToOracleObj();
                    //开始事务管理
                    helper.InitDB();
                    // The queued list runs in one ExecuteSqlIn call between InitDB and CloseDB.
                    // Its integer result is the only outcome examined, and zero or above counts as
                    // success.
                    int flag = helper.ExecuteSqlIn(listsql);
                    helper.CloseDB();
                    if (flag >= 0)
                    {
                        // Reads the new visit back by patient, date, label, period and the
                        // sequence visit number, so the reply shows what was stored. If no row
                        // comes back, Rows[0] throws and the catch block answers with a 系统错误
                        // reply.
                        string sqlq = "select  * from  clinic_master  where patient_id='" + EscapeSqlLiteral(strPatientID) + "' and visit_date=to_date('" + EscapeSqlLiteral(strDate) + "','yyyy-mm-dd') and clinic_label='" + EscapeSqlLiteral(strLabel) + "' and visit_time_desc='" + EscapeSqlLiteral(strDesc) + @"'  and visit_no='" + visit_noT + "'";
                        DataTable dt1q = ToOracle.ExecuteSqlToDT(sqlq);

                        //回写
                        XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "0");
                        mytoXmlD.SetNodeValue("response", resultCode);
                        XmlElement resu1 = mytoXmlD.CreateNode("ErrorMsg", "挂号成功！");
                        mytoXmlD.SetNodeValue("response", resu1);
                        // TranSerialNO and RegFlow both carry the stored CLINIC_NO built from the
                        // date and visit number.
                        XmlElement result2 = mytoXmlD.CreateNode("TranSerialNO", dt1q.Rows[0]["CLINIC_NO"].ToString());
                        mytoXmlD.SetNodeValue("response", result2);
                        XmlElement resultk = mytoXmlD.CreateNode("RegFlow", dt1q.Rows[0]["CLINIC_NO"].ToString());
                        mytoXmlD.SetNodeValue("response", resultk);

                        // SeeTime joins the stored VISIT_DATE, in the format DataRow ToString
                        // gives, with the stored period name.
                        XmlElement resultk1 = mytoXmlD.CreateNode("SeeTime", "日期：" + dt1q.Rows[0]["VISIT_DATE"].ToString() + " 时段：" + dt1q.Rows[0]["VISIT_TIME_DESC"].ToString());
                        mytoXmlD.SetNodeValue("response", resultk1);

                        // SeeNO is the stored serial_no, which is the schedule's current_no, not
                        // serial_no_actual.
                        XmlElement result3 = mytoXmlD.CreateNode("SeeNO", dt1q.Rows[0]["SERIAL_NO"].ToString());
                        mytoXmlD.SetNodeValue("response", result3);
                        XmlElement result4 = mytoXmlD.CreateNode("RegType", dt1q.Rows[0]["CLINIC_TYPE"].ToString());
                        mytoXmlD.SetNodeValue("response", result4);
                        XmlElement result5 = mytoXmlD.CreateNode("PatientName", dt1q.Rows[0]["NAME"].ToString());
                        mytoXmlD.SetNodeValue("response", result5);
                        // PatientID echoes the request value. FeeType is the stored charge type,
                        // and FeeItem is the stored clinic label.
                        XmlElement result6 = mytoXmlD.CreateNode("PatientID", strPatientID);
                        mytoXmlD.SetNodeValue("response", result6);
                        XmlElement result7 = mytoXmlD.CreateNode("FeeType", dt1q.Rows[0]["CHARGE_TYPE"].ToString());
                        mytoXmlD.SetNodeValue("response", result7);
                        XmlElement result8 = mytoXmlD.CreateNode("FeeItem", dt1q.Rows[0]["CLINIC_LABEL"].ToString());
                        mytoXmlD.SetNodeValue("response", result8);
                        // Looks up the label again in CLINIC_INDEX. Its CLINIC_POSITION fills
                        // DepartmentName, and DepartmentAddress is blank in both branches.
                        string sqldu = "SELECT  *  FROM    CLINIC_INDEX   WHERE  CLINIC_LABEL='" + EscapeSqlLiteral(dt1q.Rows[0]["CLINIC_LABEL"].ToString()) + "'";
                        DataTable dtdu = ToOracle.ExecuteSqlToDT(sqldu);
                        if (dtdu != null && dtdu.Rows.Count > 0)
                        {
                            XmlElement result9 = mytoXmlD.CreateNode("DepartmentName", dtdu.Rows[0]["CLINIC_POSITION"].ToString());
                            mytoXmlD.SetNodeValue("response", result9);
                            XmlElement result10 = mytoXmlD.CreateNode("DepartmentAddress", "");
                            mytoXmlD.SetNodeValue("response", result10);
                        }
                        else
                        {
                            XmlElement result9 = mytoXmlD.CreateNode("DepartmentName", "");
                            mytoXmlD.SetNodeValue("response", result9);
                            XmlElement result10 = mytoXmlD.CreateNode("DepartmentAddress", "");
                            mytoXmlD.SetNodeValue("response", result10);
                        }
                        // Matches the stored doctor against STAFF_DICT.USER_NAME within the
                        // visit's department. A match returns input_code as DoctorID and the staff
                        // NAME. With no match, the raw doctor value becomes DoctorID and
                        // DoctorName is empty.
                        string sqld = "select * from STAFF_DICT where USER_NAME = '" + EscapeSqlLiteral(dt1q.Rows[0]["DOCTOR"].ToString()) + @"' and dept_code = '" + EscapeSqlLiteral(dt1q.Rows[0]["VISIT_DEPT"].ToString()) + @"'";
                        DataTable dtq = ToOracle.ExecuteSqlToDT(sqld);
                        if (dtq != null && dtq.Rows.Count > 0)
                        {
                            XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", dtq.Rows[0]["input_code"].ToString());
                            mytoXmlD.SetNodeValue("response", DoctorID);
                            XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", dtq.Rows[0]["NAME"].ToString());
                            mytoXmlD.SetNodeValue("response", DoctorName);
                        }
                        else
                        {
                            XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", dt1q.Rows[0]["DOCTOR"].ToString());
                            mytoXmlD.SetNodeValue("response", DoctorID);
                            XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                            mytoXmlD.SetNodeValue("response", DoctorName);
                        }
                        // Balance is the sum of prepayment_rcpt amounts for this patient and card
                        // where used_flag is 0 and visit_id is 0, and the CASE turns a null sum
                        // into 0. An aggregate without GROUP BY returns one row, so the 0.00
                        // branch is reached only when no table comes back.
                        string sqlBalance = "select (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt  where patient_id='" + EscapeSqlLiteral(strPatientID) + "' and card_no='" + EscapeSqlLiteral(strCardNO) + "' and used_flag='0' and   visit_id='0'";
                        DataTable dtBalance = ToOracle.ExecuteSqlToDT(sqlBalance);
                        if (dtBalance != null && dtBalance.Rows.Count > 0)
                        {
                            XmlElement Balance = mytoXmlD.CreateNode("Balance", dtBalance.Rows[0]["amount"].ToString());
                            mytoXmlD.SetNodeValue("response", Balance);
                        }
                        else
                        {
                            XmlElement Balance = mytoXmlD.CreateNode("Balance", "0.00");
                            mytoXmlD.SetNodeValue("response", Balance);
                        }
                    }
                    else
                    {
                        // A negative flag from ExecuteSqlIn gives 预约挂号写入失败 with all other fields
                        // blank. This path falls through to the logging at the common exit.
                        XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "-1");
                        mytoXmlD.SetNodeValue("response", resultCode);
                        XmlElement errorMsg = mytoXmlD.CreateNode("ErrorMsg", "预约挂号写入失败！");
                        mytoXmlD.SetNodeValue("response", errorMsg);
                        XmlElement TranSerialNO = mytoXmlD.CreateNode("TranSerialNO", "");
                        mytoXmlD.SetNodeValue("response", TranSerialNO);
                        XmlElement RegFlow = mytoXmlD.CreateNode("RegFlow", "");
                        mytoXmlD.SetNodeValue("response", RegFlow);
                        XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", "");
                        mytoXmlD.SetNodeValue("response", DoctorID);
                        XmlElement SeeTime = mytoXmlD.CreateNode("SeeTime", "");
                        mytoXmlD.SetNodeValue("response", SeeTime);
                        XmlElement SeeNO = mytoXmlD.CreateNode("SeeNO", "");
                        mytoXmlD.SetNodeValue("response", SeeNO);
                        XmlElement RegType = mytoXmlD.CreateNode("RegType", "");
                        mytoXmlD.SetNodeValue("response", RegType);
                        XmlElement PatientName = mytoXmlD.CreateNode("PatientName", "");
                        mytoXmlD.SetNodeValue("response", PatientName);
                        XmlElement PatientID = mytoXmlD.CreateNode("PatientID", "");
                        mytoXmlD.SetNodeValue("response", PatientID);
                        XmlElement FeeType = mytoXmlD.CreateNode("FeeType", "");
                        mytoXmlD.SetNodeValue("response", FeeType);
                        XmlElement FeeItem = mytoXmlD.CreateNode("FeeItem", "");
                        mytoXmlD.SetNodeValue("response", FeeItem);
                        XmlElement DepartmentName = mytoXmlD.CreateNode("DepartmentName", "");
                        mytoXmlD.SetNodeValue("response", DepartmentName);
                        XmlElement DepartmentAddress = mytoXmlD.CreateNode("DepartmentAddress", "");
                        mytoXmlD.SetNodeValue("response", DepartmentAddress);
                        XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                        mytoXmlD.SetNodeValue("response", DoctorName);
                    }
                }
                else
                {
                    // Reached when the first schedule query found nothing. The reply is built
                    // here, then serialized, logged and returned by the common exit below.
                    XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "-1");
                    mytoXmlD.SetNodeValue("response", resultCode);
                    XmlElement errorMsg = mytoXmlD.CreateNode("ErrorMsg", "预约挂号失败！");
                    mytoXmlD.SetNodeValue("response", errorMsg);
                    XmlElement TranSerialNO = mytoXmlD.CreateNode("TranSerialNO", "");
                    mytoXmlD.SetNodeValue("response", TranSerialNO);
                    XmlElement RegFlow = mytoXmlD.CreateNode("RegFlow", "");
                    mytoXmlD.SetNodeValue("response", RegFlow);
                    XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", "");
                    mytoXmlD.SetNodeValue("response", DoctorID);
                    XmlElement SeeTime = mytoXmlD.CreateNode("SeeTime", "");
                    mytoXmlD.SetNodeValue("response", SeeTime);
                    XmlElement SeeNO = mytoXmlD.CreateNode("SeeNO", "");
                    mytoXmlD.SetNodeValue("response", SeeNO);
                    XmlElement RegType = mytoXmlD.CreateNode("RegType", "");
                    mytoXmlD.SetNodeValue("response", RegType);
                    XmlElement PatientName = mytoXmlD.CreateNode("PatientName", "");
                    mytoXmlD.SetNodeValue("response", PatientName);
                    XmlElement PatientID = mytoXmlD.CreateNode("PatientID", "");
                    mytoXmlD.SetNodeValue("response", PatientID);
                    XmlElement FeeType = mytoXmlD.CreateNode("FeeType", "");
                    mytoXmlD.SetNodeValue("response", FeeType);
                    XmlElement FeeItem = mytoXmlD.CreateNode("FeeItem", "");
                    mytoXmlD.SetNodeValue("response", FeeItem);
                    XmlElement DepartmentName = mytoXmlD.CreateNode("DepartmentName", "");
                    mytoXmlD.SetNodeValue("response", DepartmentName);
                    XmlElement DepartmentAddress = mytoXmlD.CreateNode("DepartmentAddress", "");
                    mytoXmlD.SetNodeValue("response", DepartmentAddress);
                    XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                    mytoXmlD.SetNodeValue("response", DoctorName);
                }
            }
            catch (Exception ex)
            {
                // Any exception inside the try ends here, including unparseable dates or limits
                // and an empty readback. The error text carries the full exception string. These
                // nodes are appended after any nodes the failing path had already added to
                // mytoXmlD.
                XmlElement resultCode = mytoXmlD.CreateNode("ResultCode", "-1");
                mytoXmlD.SetNodeValue("response", resultCode);
                XmlElement errorMsg = mytoXmlD.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                mytoXmlD.SetNodeValue("response", errorMsg);
                XmlElement TranSerialNO = mytoXmlD.CreateNode("TranSerialNO", "");
                mytoXmlD.SetNodeValue("response", TranSerialNO);
                XmlElement RegFlow = mytoXmlD.CreateNode("RegFlow", "");
                mytoXmlD.SetNodeValue("response", RegFlow);
                XmlElement DoctorID = mytoXmlD.CreateNode("DoctorID", "");
                mytoXmlD.SetNodeValue("response", DoctorID);
                XmlElement SeeTime = mytoXmlD.CreateNode("SeeTime", "");
                mytoXmlD.SetNodeValue("response", SeeTime);
                XmlElement SeeNO = mytoXmlD.CreateNode("SeeNO", "");
                mytoXmlD.SetNodeValue("response", SeeNO);
                XmlElement RegType = mytoXmlD.CreateNode("RegType", "");
                mytoXmlD.SetNodeValue("response", RegType);
                XmlElement PatientName = mytoXmlD.CreateNode("PatientName", "");
                mytoXmlD.SetNodeValue("response", PatientName);
                XmlElement PatientID = mytoXmlD.CreateNode("PatientID", "");
                mytoXmlD.SetNodeValue("response", PatientID);
                XmlElement FeeType = mytoXmlD.CreateNode("FeeType", "");
                mytoXmlD.SetNodeValue("response", FeeType);
                XmlElement FeeItem = mytoXmlD.CreateNode("FeeItem", "");
                mytoXmlD.SetNodeValue("response", FeeItem);
                XmlElement DepartmentName = mytoXmlD.CreateNode("DepartmentName", "");
                mytoXmlD.SetNodeValue("response", DepartmentName);
                XmlElement DepartmentAddress = mytoXmlD.CreateNode("DepartmentAddress", "");
                mytoXmlD.SetNodeValue("response", DepartmentAddress);
                XmlElement DoctorName = mytoXmlD.CreateNode("DoctorName", "");
                mytoXmlD.SetNodeValue("response", DoctorName);
            }

            // Common exit for the success path, the write failure, the missing schedule row and
            // the exception handler. The reply is serialized once for the return value and again
            // for the log.
            strReturn = mytoXmlD.GetXmlString();
           
            // The raw request goes through MaskPassword before it is logged, while the reply is
            // logged unchanged under the DoNoCardPreReg interface name.
            AddLog.AddTxt("接口名称：DoNoCardPreReg入参：" + MaskPassword(strXML) + "出参：" + mytoXmlD.GetXmlString(), "接口出入参", "Log");
            return strReturn;


        }

        #endregion
    }
}
