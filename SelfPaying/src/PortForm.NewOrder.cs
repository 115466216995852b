/*
 * Two SOAP web methods for a self-pay registration service. NewOrderAll decrypts an XML request
 * and checks the caller's id and password against the class fields strID and strPassWord. It then
 * splits the schedule id and reads the schedule, clinic, price, staff and patient rows from
 * Oracle. If the schedule is within its limits and not stopped, it queues a counter update and two
 * inserts and runs them as one ExecuteSqlIn list. CheckLock takes the order id that NewOrderAll
 * returns (eight date digits followed by the visit number) and reports whether the matching
 * clinic_master row has registration_status 1. Both methods build the reply in the class field
 * strRetXml and return it passed through AesJiaMi with strKey; a thrown exception becomes a
 * returncode 0 reply that carries the exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace SelfPaying
{
    /// <summary>
    /// PortForm 的摘要说明
    /// </summary>
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        /// 新建订单并锁号
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "新建订单并锁号")]
        public string NewOrderAll(string strXML)
        {
            // str receives the encrypted reply on every path. The method returns early only when
            // the credentials fail; every other path, including the catch block, ends at the
            // single return at the bottom.
            string str = "";
            try
            {
                //解密xml；
                strXML = SystemModel.DisposeModel.AESHelper.AesJieMi(strXML, strKey);
                // The decrypted request is logged under the "newOrderAll" tag before parsing, so a
                // request whose later steps throw is still on record.
                SystemModel.DisposeModel.AddLog.AddTxt(strXML, "新建订单并锁号 的入参", "newOrderAll");

                // CreatXml(strXML) loads the decrypted text. Each GetFirstValue call below then
                // reads the first node at an absolute request path.
                SystemModel.DisposeModel.ToXML toXML = new SystemModel.DisposeModel.ToXML();
                toXML.CreatXml(strXML);
                //获取基础数据
                string strRequestid = toXML.GetFirstValue("request/invoker/requestid");
                // The requestid and password pair is compared below with the class fields; any
                // mismatch ends the call before any database access.
                string strPassword = toXML.GetFirstValue("request/invoker/password");
                string strReservemobile = toXML.GetFirstValue("request/requestdata/reservemobile");
                string strHospitalid = toXML.GetFirstValue("request/requestdata/hospitalid");
                // scheduleid is split on '_' further down. Part [0] is the clinic date, part [1]
                // is matched against TIME_DESC and part [2] against CLINIC_LABEL, so "D_T_L" gives
                // date D, time description T and label L.
                string strScheduleid = toXML.GetFirstValue("request/requestdata/scheduleid");
                // parttimeid is used in one place only: it becomes VISIT_TEXT in the
                // TB_RegistrationResolve insert.
                string strParttimeid = toXML.GetFirstValue("request/requestdata/parttimeid");
                string strCerttypeno = toXML.GetFirstValue("request/requestdata/certtypeno");
                // The id card number and name together pick the patient; both the birthday update
                // and the patient query also require CHARGE_TYPE to be self-pay.
                string strpatientidcard = toXML.GetFirstValue("request/requestdata/patientidcard");
                string strPatientname = toXML.GetFirstValue("request/requestdata/patientname");
                string strPatientsex = toXML.GetFirstValue("request/requestdata/patientsex");
                string strPatientbirthday = toXML.GetFirstValue("request/requestdata/patientbirthday");
                string strMedicalrecord = toXML.GetFirstValue("request/requestdata/medicalrecord");
                string strContactphone = toXML.GetFirstValue("request/requestdata/contactphone");
                string strFamilyaddress = toXML.GetFirstValue("request/requestdata/familyaddress");
                string strPayregfee = toXML.GetFirstValue("request/requestdata/payregfee");

                //判断访问用户名和密码
                if (!(strRequestid.Equals(strID) && strPassword.Equals(strPassWord)))
                {
                    //根节点
                    SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                    // CreatXml() with no argument starts an empty reply document. Nodes made by
                    // CreateNode are then hung under "response" through SetNodeValue.
                    toxml.CreatXml(); ;
                    System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                    // Every reply uses returncode "0" for failure; "1" is written only on the
                    // successful insert path.
                    System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "0");
                    xmlconnectionNode00.AppendChild(xmlNodediff00);
                    System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", "访问用户名和密码不一致！");
                    xmlconnectionNode00.AppendChild(xmlNodediff01);
                    toxml.SetNodeValue("response", xmlconnectionNode00);
                    // strRetXml is a class field rather than a local, and every branch of this
                    // method assigns it before it is encrypted.
                    strRetXml = toxml.GetXmlString();

                    // This early return skips the response logging near the end of the method, so
                    // rejected logins leave only the input log entry.
                    str = SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);
                    return str;
                }

                //解析排班数据
                string[] scheduleidarr = strScheduleid.Split('_');


                // GetDate rewrites the date part as yyyy/MM/dd. This rewritten element is what
                // every later query and insert uses as the visit date. A scheduleid with fewer
                // than three parts makes the indexing below throw, and the outer catch turns that
                // into a returncode 0 reply.
                scheduleidarr[0] = SystemModel.DisposeModel.ToDateLayout.GetDate(scheduleidarr[0], "yyyy/MM/dd");


                // Looks up the schedule row by date, label and time description. Only Rows[0] is
                // read later, for the limits, the counters and TIME_DESC.
                string strlop = "select * from  clinic_for_regist   where  clinic_date=to_date('" + EscapeSqlLiteral(scheduleidarr[0]) + "','YYYY-MM-DD')\r\n" +
                           "            AND CLINIC_LABEL='" + EscapeSqlLiteral(scheduleidarr[2]) + "' AND TIME_DESC='" + EscapeSqlLiteral(scheduleidarr[1]) + "'";

                System.Data.DataTable dataTable = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strlop);

                //更新患者的生日
                string upbrithday = "update pat_master_index set DATE_OF_BIRTH=to_char(to_date(DATE_OF_BIRTH))  where id_no='" + EscapeSqlLiteral(strpatientidcard) + "' and name='" + EscapeSqlLiteral(strPatientname) + "' and CHARGE_TYPE='自费' ";
                // The birthday rewrite uses its own connection object opened by InitDB and closed
                // by CloseDB. It runs before the patient query so that query reads the rewritten
                // DATE_OF_BIRTH, and it uses the same id, name and self-pay filter.
                SystemModel.DisposeModel.ToOracleObj toOracle2 = new SystemModel.DisposeModel.ToOracleObj();
                toOracle2.InitDB();
                toOracle2.ExecuteSqlIn(upbrithday);
                toOracle2.CloseDB();

                // Joins the clinic index to the department dictionary for the label. Rows[0] is
                // used without a count check, so a label with no row throws and is answered by the
                // outer catch.
                string strlop1 = "select * from  CLINIC_INDEX a left join DEPT_DICT b\r\n" +
                           "            on(a.clinic_dept=b.dept_code)\r\n" +
                           "            where clinic_label='" + EscapeSqlLiteral(scheduleidarr[2]) + "'";
                System.Data.DataTable dataTable1 = null;
                dataTable1 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strlop1);

                // Selects price, charge item and clinic type for the clinic's CLINIC_TYPE, keeping
                // only rows whose stop_date is null. The fee lookups further down filter this
                // table by charge_item.
                string strlop2 = "SELECT  B.PRICE,A.CHARGE_ITEM,A.CLINIC_TYPE FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B\r\n" +
                            "                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(dataTable1.Rows[0]["CLINIC_TYPE"].ToString()) + "' \r\n" +
                            "                            and stop_date is null";
                System.Data.DataTable dataTable2 = null;
                dataTable2 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strlop2);

                // Fetches the STAFF_DICT row whose user_name equals the DOCTOR value of the clinic
                // row.
                string strlop3 = "select * from STAFF_DICT where user_name='" + EscapeSqlLiteral(dataTable1.Rows[0]["DOCTOR"].ToString()) + "'";
                System.Data.DataTable dataTableSTAFF_DIC = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strlop3);
                // Repeats the price query of dataTable2 with all columns selected.
                string strlop4 = "SELECT  * FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B\r\n" +
                           "                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(dataTable1.Rows[0]["CLINIC_TYPE"].ToString()) + "' \r\n" +
                           "                            and stop_date is null";
                System.Data.DataTable dataTable3 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strlop4);
                // Sorting by CREATE_DATE descending makes Rows[0] the most recently created
                // self-pay record that matches both the id number and the name.
                string strlop5 = "select * from  pat_master_index where id_no='" + EscapeSqlLiteral(strpatientidcard) + "' and name='" + EscapeSqlLiteral(strPatientname) + "' and CHARGE_TYPE='自费'  order  by CREATE_DATE desc";
                System.Data.DataTable dataTablepat = null;
                dataTablepat = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strlop5);

                // Both a schedule row and a patient row are required. A patient registered only
                // under another charge type finds no row here because of the self-pay filter,
                // which is what the else branch's message tells the caller.
                if (dataTable != null && dataTable.Rows.Count > 0 && dataTablepat != null && dataTablepat.Rows.Count > 0)
                {
                    // The counters stay 0 when their column is empty or not an integer, because
                    // each int.TryParse leaves its output at 0 on failure.
                    int registrationLimits = 0;
                    int appointmentLimits = 0;
                    int registrationNum = 0;
                    int appointmentNum = 0;
                    int currentNo = 0;
                    bool hasLimits = true;

                    // If either limit column is empty, hasLimits turns the capacity check below
                    // off, and the order proceeds with only the stopped-schedule check.
                    if (dataTable.Rows[0]["REGISTRATION_LIMITS"].ToString() == "" || dataTable.Rows[0]["APPOINTMENT_LIMITS"].ToString() == "")
                    {
                        hasLimits = false;
                    }
                    int.TryParse(dataTable.Rows[0]["REGISTRATION_LIMITS"].ToString(), out registrationLimits);
                    int.TryParse(dataTable.Rows[0]["APPOINTMENT_LIMITS"].ToString(), out appointmentLimits);
                    int.TryParse(dataTable.Rows[0]["REGISTRATION_NUM"].ToString(), out registrationNum);
                    int.TryParse(dataTable.Rows[0]["APPOINTMENT_NUM"].ToString(), out appointmentNum);
                    int.TryParse(dataTable.Rows[0]["CURRENT_NO"].ToString(), out currentNo);

                    // Rejects when the two limits together are below CURRENT_NO. For example,
                    // limits 20 and 10 with CURRENT_NO 31 give 30 - 31 = -1 and are rejected,
                    // while CURRENT_NO 30 gives 0 and passes. The & operator evaluates both
                    // operands, which are plain bools here.
                    if (registrationLimits + appointmentLimits - currentNo < 0 & hasLimits)
                    {
                        //判断已经挂号的数量不能超过总限号
                        SystemModel.DisposeModel.AddLog.AddTxt("" + strlop.ToString() + "=!=" + strlop5, "当前该排版已经超出限号", "newOrderAll");

                        // The rejection reply carries returncode 0, a message, and an outputvalues
                        // block whose seven fields are all empty. The stopped, failed-insert and
                        // no-patient paths send the same empty block.
                        SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                        toxml.CreatXml(); ;
                        System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                        System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "0");
                        xmlconnectionNode00.AppendChild(xmlNodediff00);
                        System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", "当前该排版已经超出限号，不允许生成新的订单（挂号）！");
                        xmlconnectionNode00.AppendChild(xmlNodediff01);
                        toxml.SetNodeValue("response", xmlconnectionNode00);

                        System.Xml.XmlElement xmlconnectionNode01 = toxml.CreateNode("outputvalues", null);
                        System.Xml.XmlElement xmlNodediff10 = toxml.CreateNode("orderid", "");//订单编号
                        xmlconnectionNode01.AppendChild(xmlNodediff10);
                        System.Xml.XmlElement xmlNodediff11 = toxml.CreateNode("reservefee", "");//诊金
                        xmlconnectionNode01.AppendChild(xmlNodediff11);
                        System.Xml.XmlElement xmlNodediff12 = toxml.CreateNode("clinicfee", "");//诊察费
                        xmlconnectionNode01.AppendChild(xmlNodediff12);
                        System.Xml.XmlElement xmlNodediff13 = toxml.CreateNode("registrationfee", "");//挂号费
                        xmlconnectionNode01.AppendChild(xmlNodediff13);
                        System.Xml.XmlElement xmlNodediff14 = toxml.CreateNode("pinkey", "");//医院流水号
                        xmlconnectionNode01.AppendChild(xmlNodediff14);
                        System.Xml.XmlElement xmlNodediff15 = toxml.CreateNode("ordertime", "");//下单时间
                        xmlconnectionNode01.AppendChild(xmlNodediff15);
                        System.Xml.XmlElement xmlNodediff16 = toxml.CreateNode("payregfee", "");//支付费用标识（1,支付；0，不支付）
                        xmlconnectionNode01.AppendChild(xmlNodediff16);

                        // The second SetNodeValue call on "response" adds outputvalues; the same
                        // two-call pattern builds every reply that has outputvalues.
                        toxml.SetNodeValue("response", xmlconnectionNode01);
                        strRetXml = toxml.GetXmlString();
                    }
                    else
                    {
                        // The schedule query already matched TIME_DESC to part [1] of scheduleid,
                        // so this test holds only when that part itself equals the stopped-clinic
                        // text.
                        bool isStopped = dataTable.Rows[0]["TIME_DESC"].ToString().Equals("停诊");
                        if (isStopped)
                        {
                            SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                            toxml.CreatXml(); ;
                            System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                            System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "0");
                            xmlconnectionNode00.AppendChild(xmlNodediff00);
                            System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", "当前该排版已经停诊，不允许生成新的订单（挂号）！");
                            xmlconnectionNode00.AppendChild(xmlNodediff01);
                            toxml.SetNodeValue("response", xmlconnectionNode00);

                            System.Xml.XmlElement xmlconnectionNode01 = toxml.CreateNode("outputvalues", null);
                            System.Xml.XmlElement xmlNodediff10 = toxml.CreateNode("orderid", "");//订单编号
                            xmlconnectionNode01.AppendChild(xmlNodediff10);
                            System.Xml.XmlElement xmlNodediff11 = toxml.CreateNode("reservefee", "");//诊金
                            xmlconnectionNode01.AppendChild(xmlNodediff11);
                            System.Xml.XmlElement xmlNodediff12 = toxml.CreateNode("clinicfee", "");//诊察费
                            xmlconnectionNode01.AppendChild(xmlNodediff12);
                            System.Xml.XmlElement xmlNodediff13 = toxml.CreateNode("registrationfee", "");//挂号费
                            xmlconnectionNode01.AppendChild(xmlNodediff13);
                            System.Xml.XmlElement xmlNodediff14 = toxml.CreateNode("pinkey", "");//医院流水号
                            xmlconnectionNode01.AppendChild(xmlNodediff14);
                            System.Xml.XmlElement xmlNodediff15 = toxml.CreateNode("ordertime", "");//下单时间
                            xmlconnectionNode01.AppendChild(xmlNodediff15);
                            System.Xml.XmlElement xmlNodediff16 = toxml.CreateNode("payregfee", "");//支付费用标识（1,支付；0，不支付）
                            xmlconnectionNode01.AppendChild(xmlNodediff16);

                            toxml.SetNodeValue("response", xmlconnectionNode01);
                            strRetXml = toxml.GetXmlString();
                        }
                        else
                        {
                            // The first SetInsert call writes visit_date. Values given kind "2"
                            // are SQL expressions (to_date calls, the sequence number, a
                            // subquery), plain text values use "0", and "1" and "3" appear only
                            // for serial_no_actual and VISIT_TEXT.
                            SystemModel.DisposeModel.ToOraclSql toOraclSql = new SystemModel.DisposeModel.ToOraclSql();
                            toOraclSql.SetTableName("clinic_master");
                            toOraclSql.SetInsert("visit_date", "to_date('" + EscapeSqlLiteral(scheduleidarr[0]) + "','YYYY/MM/DD')", "2");
                            // One sequence value is drawn per order. The same visit_no1 is used
                            // for clinic_master.visit_no, CLINIC_NO,
                            // TB_RegistrationResolve.VISIT_NO and the orderid and pinkey returned
                            // to the caller, which is what lets CheckLock find the row again.
                            string strlopvsit = "select outpadm.visit_no.nextval  visit_no1 from dual";
                            System.Data.DataTable dataTablevisit = null;
                            dataTablevisit = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strlopvsit);
                            toOraclSql.SetInsert("visit_no", dataTablevisit.Rows[0]["visit_no1"].ToString(), "2");
                            toOraclSql.SetInsert("clinic_label", scheduleidarr[2], "0");
                            toOraclSql.SetInsert("visit_time_desc", scheduleidarr[1], "0");
                            // serial_no is a subquery evaluated inside the insert, so its value
                            // depends on current_no at the moment the insert runs. The current_no
                            // increment is queued ahead of this insert in the batch list.
                            toOraclSql.SetInsert("serial_no", "(select current_no-1 from clinic_for_regist where clinic_date=to_date('" + EscapeSqlLiteral(scheduleidarr[0]) + "','YYYY-MM-DD') AND CLINIC_LABEL='" + EscapeSqlLiteral(scheduleidarr[2]) + "' AND TIME_DESC='" + EscapeSqlLiteral(scheduleidarr[1]) + "')", "2");
                            toOraclSql.SetInsert("patient_id", dataTablepat.Rows[0]["patient_id"].ToString(), "0");
                            toOraclSql.SetInsert("name", dataTablepat.Rows[0]["name"].ToString(), "0");
                            toOraclSql.SetInsert("name_phonetic", dataTablepat.Rows[0]["name_phonetic"].ToString(), "0");
                            toOraclSql.SetInsert("sex", dataTablepat.Rows[0]["sex"].ToString(), "0");
                            // Age comes first from date_of_birth through GetAge. If DateTime.Parse
                            // fails, the exception is logged and age stays 0.
                            int age = 0;
                            try
                            {
                                age = GetAge(DateTime.Parse(dataTablepat.Rows[0]["date_of_birth"].ToString()));
                                SystemModel.DisposeModel.AddLog.AddTxt("" + strlop5 + "获取的生日" + dataTablepat.Rows[0]["date_of_birth"].ToString() + age, "入参", "newOrderAll");

                            }
                            catch (Exception ex)
                            {
                                age = 0;
                                SystemModel.DisposeModel.AddLog.AddTxt("" + strlop5 + "获取的生日" + dataTablepat.Rows[0]["date_of_birth"].ToString() + age, "入参" + ex.ToString(), "newOrderAll");
                            }
                            // An age below 1, whether from a parse failure or a real age under one
                            // year, is replaced with the age GetBirthdayAgeSex derives from the
                            // patient's ID_NO.
                            if (age < 1)
                            {
                                SystemModel.IdCard idcard = new SystemModel.IdCard();
                                SystemModel.IdCard.BirthdayAgeSex bir = idcard.GetBirthdayAgeSex(dataTablepat.Rows[0]["ID_NO"].ToString());
                                age = bir.Age;
                                SystemModel.DisposeModel.AddLog.AddTxt("" + strlop5 + "实体获取的生日" + dataTablepat.Rows[0]["date_of_birth"].ToString() + age, "入参", "newOrderAll");
                            }
                            toOraclSql.SetInsert("age", age.ToString(), "0");
                            toOraclSql.SetInsert("identity", "一般人员", "0");
                            toOraclSql.SetInsert("charge_type", dataTablepat.Rows[0]["charge_type"].ToString(), "0");
                            toOraclSql.SetInsert("insurance_no", "", "0");
                            toOraclSql.SetInsert("clinic_type", dataTable1.Rows[0]["clinic_type"].ToString(), "0");
                            toOraclSql.SetInsert("first_visit_indicator", "1", "0");
                            toOraclSql.SetInsert("visit_dept", dataTable1.Rows[0]["clinic_dept"].ToString(), "0");
                            toOraclSql.SetInsert("doctor", dataTable1.Rows[0]["doctor"].ToString(), "0");
                            toOraclSql.SetInsert("registration_status", "1", "0");
                            // The .NET pattern with HH matches the Oracle mask with hh24, so the
                            // registration time is stored in 24-hour form.
                            toOraclSql.SetInsert("registering_date", "to_date('" + GetNowDate("yyyy/MM/dd HH:mm:ss") + "','yyyy/mm/dd hh24:mi:ss')", "2");

                            // DataTable.Select finds the registration-fee row among the active
                            // prices for this clinic type; only the first match is used.
                            DataRow[] dataRow = dataTable2.Select(" charge_item='挂号费' ");
                            float clinicCharge = 0;
                            string strGhFee = "0.00";
                            string strClinicFee = "0.00";
                            if (dataRow != null && dataRow.Length > 0)
                            {

                                // regist_fee receives the raw price text before parsing. If
                                // float.Parse then fails, the column keeps that text while
                                // strGhFee falls back to "0.00" and nothing is added to
                                // clinicCharge.
                                toOraclSql.SetInsert("regist_fee", dataRow[0]["price"].ToString(), "0");
                                try
                                {
                                    clinicCharge += float.Parse(dataRow[0]["price"].ToString());
                                    strGhFee = dataRow[0]["price"].ToString();
                                }
                                catch (Exception)
                                {
                                    clinicCharge += 0;
                                    strGhFee = "0.00";
                                }
                            }
                            else
                            {
                                // Without a registration-fee row, the column is "0.00" and
                                // strGhFee keeps its "0.00" default, so the reply shows a zero
                                // fee.
                                toOraclSql.SetInsert("regist_fee", "0.00", "0");
                            }

                            // The same steps apply to the consultation-fee row. For example,
                            // prices "1" and "10" give regist_fee 1, clinic_fee 10 and
                            // clinic_charge "11".
                            DataRow[] dataRow3 = dataTable2.Select(" charge_item='诊疗费' ");

                            if (dataRow3 != null && dataRow3.Length > 0)
                            {
                                toOraclSql.SetInsert("clinic_fee", dataRow3[0]["price"].ToString(), "0");
                                try
                                {

                                    clinicCharge += float.Parse(dataRow3[0]["price"].ToString());
                                    strClinicFee = dataRow3[0]["price"].ToString();
                                }
                                catch (Exception)
                                {
                                    clinicCharge += 0;
                                    strClinicFee = "0.00";
                                }
                            }
                            else
                            {
                                toOraclSql.SetInsert("clinic_fee", "0.00", "0");
                            }
                            toOraclSql.SetInsert("other_fee", "0.00", "0");
                            // clinic_charge is the float sum of the two fees that parsed,
                            // formatted with float.ToString; for example, 0.5 and 10 give "10.5".
                            toOraclSql.SetInsert("clinic_charge", clinicCharge.ToString(), "0");
                            // CLINIC_NO is the visit date as yyyyMMdd followed by visit_no padded
                            // to four digits; visit number 57 gives the date digits plus "0057".
                            // PadLeft never shortens, so a five-digit number stays whole.
                            toOraclSql.SetInsert("CLINIC_NO", DateTime.Parse(scheduleidarr[0]).ToString("yyyyMMdd") + dataTablevisit.Rows[0]["visit_no1"].ToString().PadLeft(4, '0'), "0");//这个是自编设定的挂号序列号
                            toOraclSql.SetInsert("operator", "9328", "0");
                            toOraclSql.SetInsert("mode_code", "Y", "0");
                            toOraclSql.SetInsert("card_name", "", "0");
                            toOraclSql.SetInsert("mr_provided_indicator", "0", "0");
                            toOraclSql.SetInsert("patient_source", "无", "0");
                            toOraclSql.SetInsert("media_source", "无", "0");
                            toOraclSql.SetInsert("clinic_self", "1", "0");
                            toOraclSql.SetInsert("PAY_WAY", "微信", "0");
                            toOraclSql.SetInsert("trade_no", "", "0");
                            toOraclSql.SetInsert("fund_fee", "0.00", "0");
                            toOraclSql.SetInsert("cash_fee", "0.00", "0");
                            toOraclSql.SetInsert("self_fee", "0.00", "0");
                            toOraclSql.SetInsert("insur_flag", "0", "0");

                            // The next actual serial is the highest serial_no_actual for this
                            // date, label and time plus one. For example, a highest value of 4
                            // gives 5, and no rows give nvl(null,0)+1 = 1. Being an aggregate, the
                            // query returns one row.
                            string strlop6 = "select nvl(max(serial_no_actual),0)+1 aa from clinic_master  where visit_date=to_date('" + EscapeSqlLiteral(scheduleidarr[0]) + "','yyyy/mm/dd')\r\n" +
                          "                    and clinic_label = '" + EscapeSqlLiteral(scheduleidarr[2]) + "' and visit_time_desc = '" + EscapeSqlLiteral(scheduleidarr[1]) + "'";

                            System.Data.DataTable dataTablevisit1 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strlop6);
                            //当前的时间
                            bool isToday = DateTime.Parse(scheduleidarr[0]).ToString("yyyy-MM-dd").Equals(DateTime.Now.ToString("yyyy-MM-dd"));

                            // Only visits dated today get a serial_no_actual: either "1" or the
                            // strlop6 query embedded with kind "3" so it is computed when the
                            // insert runs. Visits on other dates get an empty value.
                            if (isToday)
                            {
                                if (dataTablevisit1 != null && dataTablevisit1.Rows.Count > 0)
                                {
                                    // Because strlop6 applies nvl, "aa" is not empty when its row
                                    // comes back. The "1" fallbacks cover an empty or missing
                                    // result table.
                                    if (dataTablevisit1.Rows[0]["aa"].ToString().Equals(""))
                                    {
                                        toOraclSql.SetInsert("serial_no_actual", "1", "1");
                                    }
                                    else
                                    {
                                        toOraclSql.SetInsert("serial_no_actual", "(" + strlop6 + ")", "3");
                                    }
                                }
                                else
                                {
                                    toOraclSql.SetInsert("serial_no_actual", "1", "1");
                                }
                            }
                            else
                            {
                                toOraclSql.SetInsert("serial_no_actual", "", "1");
                            }


                            // The batch holds, in order, the schedule counter update that raises
                            // current_no and registration_num, the clinic_master insert and the
                            // TB_RegistrationResolve insert. All three are handed to ExecuteSqlIn
                            // in one call.
                            List<string> lis = new List<string>();
                            lis.Add("update clinic_for_regist set current_no=current_no+1,registration_num=nvl(registration_num,0)+1\r\n" +
                                "                    where  clinic_date = to_date('" + EscapeSqlLiteral(scheduleidarr[0]) + "', 'YYYY-MM-DD')\r\n" +
                                "                    AND CLINIC_LABEL = '" + EscapeSqlLiteral(scheduleidarr[2]) + "' AND TIME_DESC = '" + EscapeSqlLiteral(scheduleidarr[1]) + "'");
                            // The generated clinic_master insert text is logged before it joins
                            // the batch, so the exact statement can be compared with the database
                            // afterwards.
                            SystemModel.DisposeModel.AddLog.AddTxt(toOraclSql.GetInsert(), "预约语句", "newOrderAll");
                            lis.Add(toOraclSql.GetInsert());

                            // The variable is reassigned to a fresh builder so the second insert
                            // starts with no columns left over from clinic_master.
                            toOraclSql = new SystemModel.DisposeModel.ToOraclSql();
                            toOraclSql.SetTableName("TB_RegistrationResolve");

                            toOraclSql.SetInsert("VISIT_DATE", "to_date('" + EscapeSqlLiteral(scheduleidarr[0]) + "','YYYY/MM/DD')", "2");
                            toOraclSql.SetInsert("VISIT_NO", dataTablevisit.Rows[0]["visit_no1"].ToString(), "2");
                            // VISIT_TEXT stores the caller's parttimeid with kind "1", alongside
                            // the same visit date and sequence number as the clinic_master row.
                            toOraclSql.SetInsert("VISIT_TEXT", strParttimeid, "1");
                            lis.Add(toOraclSql.GetInsert());

                            // Any positive count returned by ExecuteSqlIn is taken as success;
                            // zero or a negative value gives the failure reply.
                            int affectedRows = SystemModel.DisposeModel.ToOracle.ExecuteSqlIn(lis);

                            if (affectedRows > 0)
                            {
                                SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                                toxml.CreatXml(); ;
                                System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                                System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "1");
                                xmlconnectionNode00.AppendChild(xmlNodediff00);
                                // On success errormsg is not a plain message: it holds the
                                // affected count, the three batched statements and the serial
                                // query text.
                                System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", "成功（影响条数" + affectedRows + lis[0] + lis[1] + lis[2] + strlop6 + "）");
                                xmlconnectionNode00.AppendChild(xmlNodediff01);
                                toxml.SetNodeValue("response", xmlconnectionNode00);

                                System.Xml.XmlElement xmlconnectionNode01 = toxml.CreateNode("outputvalues", null);
                                // orderid is the yyyyMMdd visit date followed by the unpadded
                                // visit number, unlike CLINIC_NO; visit 57 ends in "57", not
                                // "0057". CheckLock splits an orderid at character 8 on this
                                // layout.
                                System.Xml.XmlElement xmlNodediff10 = toxml.CreateNode("orderid", DateTime.Parse(scheduleidarr[0]).ToString("yyyyMMdd") + dataTablevisit.Rows[0]["visit_no1"].ToString());//订单编号
                                xmlconnectionNode01.AppendChild(xmlNodediff10);
                                System.Xml.XmlElement xmlNodediff11 = toxml.CreateNode("reservefee", "0.00");//诊金
                                xmlconnectionNode01.AppendChild(xmlNodediff11);
                                // clinicfee reports the consultation-fee price and registrationfee
                                // the registration-fee price, each "0.00" when its row is missing
                                // or unparseable.
                                System.Xml.XmlElement xmlNodediff12 = toxml.CreateNode("clinicfee", strClinicFee);//诊察费
                                xmlconnectionNode01.AppendChild(xmlNodediff12);
                                System.Xml.XmlElement xmlNodediff13 = toxml.CreateNode("registrationfee", strGhFee);//挂号费
                                xmlconnectionNode01.AppendChild(xmlNodediff13);
                                System.Xml.XmlElement xmlNodediff14 = toxml.CreateNode("pinkey", DateTime.Parse(scheduleidarr[0]).ToString("yyyyMMdd") + dataTablevisit.Rows[0]["visit_no1"].ToString());//医院流水号
                                xmlconnectionNode01.AppendChild(xmlNodediff14);
                                // ordertime is the server's clock at reply time, not the
                                // registering_date value written in the insert.
                                System.Xml.XmlElement xmlNodediff15 = toxml.CreateNode("ordertime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));//下单时间
                                xmlconnectionNode01.AppendChild(xmlNodediff15);
                                // reservefee and payregfee are fixed at "0.00" and "0" on success,
                                // whatever the request sent.
                                System.Xml.XmlElement xmlNodediff16 = toxml.CreateNode("payregfee", "0");//支付费用标识（1,支付；0，不支付）
                                xmlconnectionNode01.AppendChild(xmlNodediff16);

                                toxml.SetNodeValue("response", xmlconnectionNode01);
                                strRetXml = toxml.GetXmlString();
                            }
                            else
                            {
                                SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                                toxml.CreatXml(); ;
                                System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                                System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "0");
                                xmlconnectionNode00.AppendChild(xmlNodediff00);
                                // The failure message appends the count, the first two batched
                                // statements and the serial query so the rejected SQL can be read
                                // from the reply.
                                System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", "失败，插入订单表失败" + affectedRows + lis[0] + lis[1] + strlop6);
                                xmlconnectionNode00.AppendChild(xmlNodediff01);
                                toxml.SetNodeValue("response", xmlconnectionNode00);

                                System.Xml.XmlElement xmlconnectionNode01 = toxml.CreateNode("outputvalues", null);
                                System.Xml.XmlElement xmlNodediff10 = toxml.CreateNode("orderid", "");//订单编号
                                xmlconnectionNode01.AppendChild(xmlNodediff10);
                                System.Xml.XmlElement xmlNodediff11 = toxml.CreateNode("reservefee", "");//诊金
                                xmlconnectionNode01.AppendChild(xmlNodediff11);
                                System.Xml.XmlElement xmlNodediff12 = toxml.CreateNode("clinicfee", "");//诊察费
                                xmlconnectionNode01.AppendChild(xmlNodediff12);
                                System.Xml.XmlElement xmlNodediff13 = toxml.CreateNode("registrationfee", "");//挂号费
                                xmlconnectionNode01.AppendChild(xmlNodediff13);
                                System.Xml.XmlElement xmlNodediff14 = toxml.CreateNode("pinkey", "");//医院流水号
                                xmlconnectionNode01.AppendChild(xmlNodediff14);
                                System.Xml.XmlElement xmlNodediff15 = toxml.CreateNode("ordertime", "");//下单时间
                                xmlconnectionNode01.AppendChild(xmlNodediff15);
                                System.Xml.XmlElement xmlNodediff16 = toxml.CreateNode("payregfee", "");//支付费用标识（1,支付；0，不支付）
                                xmlconnectionNode01.AppendChild(xmlNodediff16);

                                toxml.SetNodeValue("response", xmlconnectionNode01);
                                strRetXml = toxml.GetXmlString();
                            }

                        }

                    }

                }
                else
                {

                    SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                    toxml.CreatXml(); ;
                    // The log line records both row counts and both query texts so it shows
                    // whether the schedule or the patient lookup came back empty.
                    string str1 = "挂号失败：号源：！" + dataTable.Rows.Count.ToString() + ";人员：" + dataTablepat.Rows.Count.ToString() + strlop + dataTablepat.Rows.Count.ToString() + strlop5;
                    SystemModel.DisposeModel.AddLog.AddTxt("=!=" + str1, "没有找到患者或号源为0", "newOrderAll");
                    System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                    System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "0");
                    xmlconnectionNode00.AppendChild(xmlNodediff00);
                    // The caller sees this one message whether the schedule row or the self-pay
                    // patient row was missing.
                    System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", "挂号失败！医保卡不允许线上挂号，请新建一张自费就诊卡挂号!");
                    xmlconnectionNode00.AppendChild(xmlNodediff01);
                    toxml.SetNodeValue("response", xmlconnectionNode00);

                    System.Xml.XmlElement xmlconnectionNode01 = toxml.CreateNode("outputvalues", null);
                    System.Xml.XmlElement xmlNodediff10 = toxml.CreateNode("orderid", "");//订单编号
                    xmlconnectionNode01.AppendChild(xmlNodediff10);
                    System.Xml.XmlElement xmlNodediff11 = toxml.CreateNode("reservefee", "");//诊金
                    xmlconnectionNode01.AppendChild(xmlNodediff11);
                    System.Xml.XmlElement xmlNodediff12 = toxml.CreateNode("clinicfee", "");//诊察费
                    xmlconnectionNode01.AppendChild(xmlNodediff12);
                    System.Xml.XmlElement xmlNodediff13 = toxml.CreateNode("registrationfee", "");//挂号费
                    xmlconnectionNode01.AppendChild(xmlNodediff13);
                    System.Xml.XmlElement xmlNodediff14 = toxml.CreateNode("pinkey", "");//医院流水号
                    xmlconnectionNode01.AppendChild(xmlNodediff14);
                    System.Xml.XmlElement xmlNodediff15 = toxml.CreateNode("ordertime", "");//下单时间
                    xmlconnectionNode01.AppendChild(xmlNodediff15);
                    System.Xml.XmlElement xmlNodediff16 = toxml.CreateNode("payregfee", "");//支付费用标识（1,支付；0，不支付）
                    xmlconnectionNode01.AppendChild(xmlNodediff16);

                    toxml.SetNodeValue("response", xmlconnectionNode01);
                    strRetXml = toxml.GetXmlString();

                }

                // The plaintext reply is logged before encryption, giving a readable record of the
                // reply for every path except the rejected login.
                SystemModel.DisposeModel.AddLog.AddTxt(strRetXml, "返回参数", "newOrderAll");
                str = SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);


            }
            catch (Exception ex)
            {
                // Any exception in the try block (a short scheduleid, a missing clinic row, a bad
                // date) lands here. The reply has returncode 0 with ex.ToString() as errormsg and
                // no outputvalues block.
                SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                toxml.CreatXml(); ;
                System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "0");
                xmlconnectionNode00.AppendChild(xmlNodediff00);
                System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", ex.ToString());
                xmlconnectionNode00.AppendChild(xmlNodediff01);
                toxml.SetNodeValue("response", xmlconnectionNode00);
                strRetXml = toxml.GetXmlString();

                // The error reply is encrypted with the same key as normal replies, so callers
                // decode every reply the same way.
                str = SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);
            }
            return str;
        }

        /// <summary>
        /// 查询锁号是否成功
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "查询锁号是否成功")]
        public string CheckLock(string strXML)
        {
            // Checks an order made by NewOrderAll: it decrypts and parses the request, checks the
            // same credentials, splits the orderid into date and visit number and looks up
            // clinic_master, returning a lockflag.
            string str = "";
            try
            {
                //解密xml；
                strXML = SystemModel.DisposeModel.AESHelper.AesJieMi(strXML, strKey);

                SystemModel.DisposeModel.ToXML toXML = new SystemModel.DisposeModel.ToXML();
                // The request holds only the invoker credentials and orderid; the paths follow the
                // same layout as in NewOrderAll.
                toXML.CreatXml(strXML);
                //获取基础数据
                string strRequestid = toXML.GetFirstValue("request/invoker/requestid");
                string strPassword = toXML.GetFirstValue("request/invoker/password");
                string strOrderId = toXML.GetFirstValue("request/requestdata/orderid");


                //判断访问用户名和密码
                if (!(strRequestid.Equals(strID) && strPassword.Equals(strPassWord)))
                {
                    //根节点
                    SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                    toxml.CreatXml(); ;
                    System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                    System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "0");
                    xmlconnectionNode00.AppendChild(xmlNodediff00);
                    System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", "访问用户名和密码不一致！");
                    xmlconnectionNode00.AppendChild(xmlNodediff01);
                    toxml.SetNodeValue("response", xmlconnectionNode00);
                    strRetXml = toxml.GetXmlString();

                    str = SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);
                    // A credential mismatch returns here without querying the database and without
                    // logging.
                    return str;
                }

                //解析订单号数据
                string strvsitdata = strOrderId.Substring(0, 8);
                // The first 8 characters are the yyyyMMdd date and the rest is the visit number;
                // "yyyyMMdd57" yields visit number "57". An id shorter than 8 characters throws in
                // Substring and is answered by the catch block.
                string strvsitno = strOrderId.Substring(8, strOrderId.Length - 8);


                // The date and visit number pick the clinic_master row that NewOrderAll inserted
                // with the same sequence value.
                string strlop = "select * from  clinic_master where visit_date=to_date('" + EscapeSqlLiteral(strvsitdata) + "','yyyy/mm/dd') and visit_no='" + EscapeSqlLiteral(strvsitno) + "'";

                System.Data.DataTable dataTable = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strlop);


                if (dataTable != null && dataTable.Rows.Count > 0)
                {

                    SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                    toxml.CreatXml(); ;
                    System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                    System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "1");
                    xmlconnectionNode00.AppendChild(xmlNodediff00);
                    System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", "成功");
                    xmlconnectionNode00.AppendChild(xmlNodediff01);
                    toxml.SetNodeValue("response", xmlconnectionNode00);

                    System.Xml.XmlElement xmlconnectionNode01 = toxml.CreateNode("outputvalues", null);

                    // registration_status "1", which NewOrderAll writes on insert, reports
                    // lockflag "0" (locked); any other status reports "1". Only Rows[0] is
                    // checked.
                    if (dataTable.Rows[0]["registration_status"].ToString().Equals("1"))
                    {
                        //已锁定
                        System.Xml.XmlElement xmlNodediff12 = toxml.CreateNode("lockflag", "0");//锁号标识（0：锁号成功；1锁号失败
                        xmlconnectionNode01.AppendChild(xmlNodediff12);
                    }
                    else
                    {
                        System.Xml.XmlElement xmlNodediff12 = toxml.CreateNode("lockflag", "1");//锁号标识（0：锁号成功；1锁号失败
                        xmlconnectionNode01.AppendChild(xmlNodediff12);
                    }
                    toxml.SetNodeValue("response", xmlconnectionNode01);
                    strRetXml = toxml.GetXmlString();
                }
                else
                {
                    // No matching row gives returncode 0 with an empty lockflag, so callers can
                    // tell an unknown order from a failed lock.
                    SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                    toxml.CreatXml(); ;
                    System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                    System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "0");
                    xmlconnectionNode00.AppendChild(xmlNodediff00);
                    System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", "失败，未查找到改订单！");
                    xmlconnectionNode00.AppendChild(xmlNodediff01);
                    toxml.SetNodeValue("response", xmlconnectionNode00);

                    System.Xml.XmlElement xmlconnectionNode01 = toxml.CreateNode("outputvalues", null);
                    System.Xml.XmlElement xmlNodediff12 = toxml.CreateNode("lockflag", "");//锁号标识（0：锁号成功；1锁号失败
                    xmlconnectionNode01.AppendChild(xmlNodediff12);

                    toxml.SetNodeValue("response", xmlconnectionNode01);
                    strRetXml = toxml.GetXmlString();
                }

                // As in NewOrderAll, the reply is encrypted with strKey before return, but
                // CheckLock writes no log entries.
                str = SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);


            }
            catch (Exception ex)
            {
                // Exceptions, including a short orderid or a failed decryption, produce returncode
                // 0 with the exception text and no outputvalues.
                SystemModel.DisposeModel.ToXML toxml = new SystemModel.DisposeModel.ToXML();
                toxml.CreatXml(); ;
                System.Xml.XmlElement xmlconnectionNode00 = toxml.CreateNode("returnresult", null);
                System.Xml.XmlElement xmlNodediff00 = toxml.CreateNode("returncode", "0");
                xmlconnectionNode00.AppendChild(xmlNodediff00);
                System.Xml.XmlElement xmlNodediff01 = toxml.CreateNode("errormsg", ex.ToString());
                xmlconnectionNode00.AppendChild(xmlNodediff01);
                toxml.SetNodeValue("response", xmlconnectionNode00);
                strRetXml = toxml.GetXmlString();

                str = SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);
            }
            return str;
        }

    }
}
