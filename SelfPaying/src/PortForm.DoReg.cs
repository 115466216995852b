/*
 * Handles one self-service outpatient registration request sent as XML and answers with an XML
 * result document. ToXML parses the request, the fee list is totalled and the payment type is
 * read. A chain of checks then runs in order: session time against the clock, department, active
 * fee settings, bookable slot, slot limit and suspension, patient record, charge type and, for
 * prepayment, the card balance. Each failed check answers with ResultCode -1 and empty fields. On
 * success every write (receipt deductions, the clinic_master row, the slot counter, the nurse
 * station row) goes into one list handed to ToOracleObj.ExecuteSqlIn, and the stored registration
 * is then read back to fill the reply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using System.Xml;
using System.Data;
using System.Web.Services.Protocols;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    /// <summary>
    /// PortForm 的摘要说明
    /// </summary>
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        /// 提交挂号信息
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "挂号")]
        public string DoReg(string strXML)
        {
            // The request copy used in log lines has the content of each Password element replaced
            // by asterisks. The lazy match keeps two Password elements from merging into one,
            // Singleline lets a value span line breaks, and a null request logs as an empty
            // string.
            string logXML = Regex.Replace(strXML ?? "", "<Password>.*?</Password>", "<Password>***</Password>", RegexOptions.Singleline);
            // The response document is created before the try block so the catch handler and the
            // shared exit at the end can still fill and serialize it when parsing or any query
            // throws.
            ToXML newTXML = new ToXML();
            newTXML.CreatXml();
            string strxml;
            try
            {
                ToXML txml = new ToXML();
                // The request is parsed inside the try, so malformed XML becomes a "系统错误" response
                // carrying the exception text instead of escaping the web method.
                txml.CreatXml(strXML);
                // Each field is read by path from the Request element. TransCode and the three
                // SITransInfo values are read here but play no part in the steps below.
                string OPERATION_TYPE = txml.GetFirstValue("Request/TransCode");//交易类型
                string regDate = txml.GetFirstValue("Request/Date");//挂号日期
                string regTypeID = txml.GetFirstValue("Request/Lable");//挂号标识
                string regDesc = txml.GetFirstValue("Request/Desc");//挂号时间描述
                string patientid = txml.GetFirstValue("Request/PatientID");//患者病案号
                string cardType = txml.GetFirstValue("Request/CardTypeID");//身份证件类
                string cardno = txml.GetFirstValue("Request/CardNO");//卡号
                string password = txml.GetFirstValue("Request/Password");//卡密码
                string deptid = txml.GetFirstValue("Request/DeptID");//挂号科室
                string doctorid = txml.GetFirstValue("Request/DoctorID");//医师编号
                string userid = txml.GetFirstValue("Request/UserID");//操作员工号
                string SIPatientInfo = txml.GetFirstValue("Request/SITransInfo/SIPatientInfo");//病人基本信息
                string SIInputInfo = txml.GetFirstValue("Request/SITransInfo/SIInputInfo");//传入参数
                string SIOutput = txml.GetFirstValue("Request/SITransInfo/SIOutput");//传出参数
                // For values spliced into query strings, each single quote is doubled so an
                // apostrophe stays inside the SQL literal, and null becomes an empty string. The
                // unaltered variables above are what the ToOraclSql inserts receive.
                string sqlRegDate = (regDate ?? "").Replace("'", "''");
                string sqlRegTypeID = (regTypeID ?? "").Replace("'", "''");
                string sqlRegDesc = (regDesc ?? "").Replace("'", "''");
                string sqlPatientID = (patientid ?? "").Replace("'", "''");
                string sqlCardNO = (cardno ?? "").Replace("'", "''");
                // regflow ends up holding the visit number drawn from the sequence. It is written
                // as visit_no and used again to find the stored row after the batch runs.
                string regflow = "";//挂号流水号
                // fy is the sum of every Amount element in the request's fee list. It must cover
                // the registration charge and, for prepayment, must not exceed the card balance.
                decimal fy;//费用合计
                fy = 0;
                XmlNodeList FeeNode = txml.GetNodes("Request/List");  //获取费用列表 
                // These defaults apply when no PayTypeID element is sent: code "0" with the WeChat
                // label. The label is written as PAY_WAY on clinic_master and on any receipt rows
                // created below.
                string paytype = "自微信";//缴费方式转换
                string PayTypeID1 = "0";//缴费方式
                // Uses the server's local clock hour, 0 to 23. Example: a request for the "下午"
                // session at hour 9 is refused, while at hour 12 or later it continues. Other
                // session texts are never refused here.
                int time = DateTime.Now.Hour;
                if (time < 12 && regDesc.Equals("下午"))
                {
                    //返回结果 1,个人基本信息,2挂号信息
                    XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                    // Every error response carries the same elements in the same order: ResultCode
                    // -1, the message in ErrorMsg, and empty values for every other field, so
                    // clients can read one shape. This branch returns without writing the
                    // interface log entry that later exits write.
                    newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                    XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "下午号，必须在十二（24小时）点以后挂号！");
                    newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                    XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                    newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                    XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                    newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                    XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                    newTXML.SetNodeValue("response", DoctorID);//医师编号
                    XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                    newTXML.SetNodeValue("response", SeeTime);//就诊时间
                    XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                    newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                    XmlElement RegType = newTXML.CreateNode("RegType", "");
                    newTXML.SetNodeValue("response", RegType);//号种
                    XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                    newTXML.SetNodeValue("response", PatientName);//患者姓名
                    XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                    newTXML.SetNodeValue("response", PatientID);//患者病案号
                    XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                    newTXML.SetNodeValue("response", FeeType);//费种
                    XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                    newTXML.SetNodeValue("response", FeeItem);//缴费项目
                    XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                    newTXML.SetNodeValue("response", DepartmentName);//科室名称
                    XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                    newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                    XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                    newTXML.SetNodeValue("response", DoctorName);//医师姓名
                    XmlElement Balance = newTXML.CreateNode("Balance", "");
                    newTXML.SetNodeValue("response", Balance);//卡内余额
                    strxml = newTXML.GetXmlString();
                    return strxml;
                }
                //获取明细项目
                foreach (XmlNode node1 in txml.objNodes)//foreach遍历节点
                {
                    foreach (XmlNode fieldNode in node1.ChildNodes[0].ChildNodes)//节点准备
                    {
                        string fieldName = fieldNode.Name;//获得Ex2的节点
                        switch (fieldName)
                        {
                            case ("Amount"):
                                // decimal.Parse throws on an empty or non-numeric Amount. The
                                // outer catch turns that into a "系统错误" response before any table
                                // has been written.
                                fy += decimal.Parse(fieldNode.InnerXml.ToString());
                                break;
                            case ("PayTypeID"):

                                // The raw code is kept in PayTypeID1 because later steps only test
                                // it against "2", the prepayment code.
                                PayTypeID1 = fieldNode.InnerXml.ToString();
                                // Maps codes 0 to 7 to the PAY_WAY label. A code outside that
                                // range keeps whatever label was set before, which is the WeChat
                                // default unless an earlier entry changed it.
                                switch (fieldNode.InnerXml.ToString())
                                {
                                    case "0"://0 –现金
                                        paytype = "自现金";
                                        break;
                                    case "1"://1 – 银行卡
                                        paytype = "自银行卡";
                                        break;
                                    case "2"://2 – 预交金
                                        paytype = "自预交金";
                                        break;
                                    case "3"://3 – 消费卡
                                        paytype = "自消费卡";
                                        break;
                                    case "4"://4 –其他第三方支付
                                        paytype = "自三方";
                                        break;
                                    case "5"://5 –医保
                                        paytype = "自医保";
                                        break;
                                    case "6"://6 –支付宝
                                        paytype = "自支付宝";
                                        break;
                                    case "7"://7 –微信支付
                                        paytype = "自微信";
                                        break;
                                }
                                break;
                            // Child elements other than Amount and PayTypeID are ignored.
                            default:
                                break;
                        }
                    }
                }
                #region 查询可预约的挂号信息
                //查询可预约的挂号信息
                string strSQL1 = "select  * from clinic_for_regist  where CLINIC_DATE=to_date('" + sqlRegDate + "','yyyy-mm-dd') and CLINIC_LABEL='" + sqlRegTypeID + "' and time_desc='" + sqlRegDesc + "'";
                DataTable TodoInfo = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSQL1);
                #endregion
                #region 查询科室信息
                //查询科室信息
                string strSQL2 = @"  select * from  CLINIC_INDEX a left join DEPT_DICT b
                            on(a.clinic_dept = b.dept_code)
                            where clinic_label = '" + sqlRegTypeID + "'";
                // Joins the clinic label's CLINIC_INDEX row to DEPT_DICT. Only the first row is
                // used; it supplies CLINIC_TYPE for the fee query, and clinic_dept and doctor for
                // the clinic_master insert.
                DataTable DeptInfo = null; ;
                DeptInfo = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSQL2);
                // Without a department row the request stops here, because the fee query and the
                // registration insert both need CLINIC_TYPE from it.
                if (DeptInfo == null || DeptInfo.Rows.Count <= 0)
                {
                    //返回结果 1,个人基本信息,2挂号信息
                    XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                    newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                    XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "根据挂号信息无法查询到有效的科室，不能挂号！");
                    newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                    XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                    newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                    XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                    newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                    XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                    newTXML.SetNodeValue("response", DoctorID);//医师编号
                    XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                    newTXML.SetNodeValue("response", SeeTime);//就诊时间
                    XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                    newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                    XmlElement RegType = newTXML.CreateNode("RegType", "");
                    newTXML.SetNodeValue("response", RegType);//号种
                    XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                    newTXML.SetNodeValue("response", PatientName);//患者姓名
                    XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                    newTXML.SetNodeValue("response", PatientID);//患者病案号
                    XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                    newTXML.SetNodeValue("response", FeeType);//费种
                    XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                    newTXML.SetNodeValue("response", FeeItem);//缴费项目
                    XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                    newTXML.SetNodeValue("response", DepartmentName);//科室名称
                    XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                    newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                    XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                    newTXML.SetNodeValue("response", DoctorName);//医师姓名
                    XmlElement Balance = newTXML.CreateNode("Balance", "");
                    newTXML.SetNodeValue("response", Balance);//卡内余额
                    strxml = newTXML.GetXmlString();
                    // The log entry records the masked request together with the response XML
                    // under the "接口出入参" category.
                    AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：" + strxml, "接口出入参", "挂号");
                    return strxml;
                }
                #endregion 
                #region 查询挂号费信息
                //查询挂号费信息
                string strSQL3 = @"SELECT  B.PRICE,A.CHARGE_ITEM,A.CLINIC_TYPE FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + DeptInfo.Rows[0]["CLINIC_TYPE"].ToString() + @"' 
                            and stop_date is null";
                // Returns every active price row (stop_date is null) for the department's clinic
                // type, each with its price and charge item. The "挂号费" and "诊疗费" rows are picked
                // out later with DataTable.Select; other charge items do not enter the charge.
                DataTable FeeInfo = null; ;
                FeeInfo = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSQL3);
                #endregion
                #region 处理挂号信息
                // Everything up to the batch write needs a slot row. Without one, the else branch
                // fills a failure response and control falls through to the shared log and return
                // at the end.
                if (TodoInfo != null && TodoInfo.Rows.Count > 0)
                {
                    #region 转换数字类型
                    int iRegistration_limits = 0;
                    int iAppointment_limits = 0;
                    int iRegistration_num = 0;
                    int iAppointment_num = 0;
                    int current_no = 0;
                    // int.TryParse leaves the value at 0 when a column is null or not an integer,
                    // so a missing limit or counter counts as zero.
                    int.TryParse(TodoInfo.Rows[0]["REGISTRATION_LIMITS"].ToString(), out iRegistration_limits);
                    int.TryParse(TodoInfo.Rows[0]["APPOINTMENT_LIMITS"].ToString(), out iAppointment_limits);
                    int.TryParse(TodoInfo.Rows[0]["REGISTRATION_NUM"].ToString(), out iRegistration_num);
                    int.TryParse(TodoInfo.Rows[0]["APPOINTMENT_NUM"].ToString(), out iAppointment_num);
                    int.TryParse(TodoInfo.Rows[0]["current_no"].ToString(), out current_no);
                    #endregion

                    #region 判断该号别是否已经限号
                    // Refuses only when the combined limit is positive and already smaller than
                    // current_no. Example: a registration limit of 20 plus an appointment limit of
                    // 10 gives 30; current_no 31 is refused and current_no 30 passes. Limits of 0
                    // and 0 never refuse.
                    if (iRegistration_limits + iAppointment_limits < current_no && iRegistration_limits + iAppointment_limits > 0)
                    {
                        //返回结果 1,个人基本信息,2挂号信息
                        XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                        newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                        XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "当前已经超过限号了，不允许继续挂号！");
                        newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                        XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                        newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                        XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                        newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                        XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                        newTXML.SetNodeValue("response", DoctorID);//医师编号
                        XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                        newTXML.SetNodeValue("response", SeeTime);//就诊时间
                        XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                        newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                        XmlElement RegType = newTXML.CreateNode("RegType", "");
                        newTXML.SetNodeValue("response", RegType);//号种
                        XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                        newTXML.SetNodeValue("response", PatientName);//患者姓名
                        XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                        newTXML.SetNodeValue("response", PatientID);//患者病案号
                        XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                        newTXML.SetNodeValue("response", FeeType);//费种
                        XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                        newTXML.SetNodeValue("response", FeeItem);//缴费项目
                        XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                        newTXML.SetNodeValue("response", DepartmentName);//科室名称
                        XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                        newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                        XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                        newTXML.SetNodeValue("response", DoctorName);//医师姓名
                        XmlElement Balance = newTXML.CreateNode("Balance", "");
                        newTXML.SetNodeValue("response", Balance);//卡内余额
                        strxml = newTXML.GetXmlString();
                        // This exit tags its log entry "DoReg" where the other exits use "挂号".
                        AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：" + strxml, "接口出入参", "DoReg");
                        return strxml;
                    }
                    #endregion

                    #region 判断该号别是否已经停诊
                    // A slot whose TIME_DESC is "停诊" is refused. The slot query already matched
                    // TIME_DESC to the requested session text, so this fires when the request
                    // itself named that session.
                    if (TodoInfo.Rows[0]["TIME_DESC"].ToString().Equals("停诊"))
                    {
                        //返回结果 1,个人基本信息,2挂号信息
                        XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                        newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                        XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "当前该号源已经停诊，不允许挂号！");
                        newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                        XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                        newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                        XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                        newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                        XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                        newTXML.SetNodeValue("response", DoctorID);//医师编号
                        XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                        newTXML.SetNodeValue("response", SeeTime);//就诊时间
                        XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                        newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                        XmlElement RegType = newTXML.CreateNode("RegType", "");
                        newTXML.SetNodeValue("response", RegType);//号种
                        XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                        newTXML.SetNodeValue("response", PatientName);//患者姓名
                        XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                        newTXML.SetNodeValue("response", PatientID);//患者病案号
                        XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                        newTXML.SetNodeValue("response", FeeType);//费种
                        XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                        newTXML.SetNodeValue("response", FeeItem);//缴费项目
                        XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                        newTXML.SetNodeValue("response", DepartmentName);//科室名称
                        XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                        newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                        XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                        newTXML.SetNodeValue("response", DoctorName);//医师姓名
                        XmlElement Balance = newTXML.CreateNode("Balance", "");
                        newTXML.SetNodeValue("response", Balance);//卡内余额
                        strxml = newTXML.GetXmlString();
                        AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：" + strxml, "接口出入参", "挂号");
                        return strxml;
                    }
                    #endregion

                    #region 判断病人信息
                    // The patient's card record supplies name, sex, date_of_birth and charge_type
                    // for the registration row. Only the first matching row is read.
                    string strSQLPat = "select  * from pat_card_memo  where patient_id='" + sqlPatientID + "'";
                    DataTable TodoPatInfo = null; ;
                    TodoPatInfo = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSQLPat);
                    // Without a patient record there is no name or charge type to register, so the
                    // request is refused before any sequence value is drawn.
                    if (TodoPatInfo == null || TodoPatInfo.Rows.Count <= 0)
                    {
                        //返回结果 1,个人基本信息,2挂号信息
                        XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                        newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                        XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "没有查询到患者信息，不允许挂号！");
                        newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                        XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                        newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                        XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                        newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                        XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                        newTXML.SetNodeValue("response", DoctorID);//医师编号
                        XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                        newTXML.SetNodeValue("response", SeeTime);//就诊时间
                        XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                        newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                        XmlElement RegType = newTXML.CreateNode("RegType", "");
                        newTXML.SetNodeValue("response", RegType);//号种
                        XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                        newTXML.SetNodeValue("response", PatientName);//患者姓名
                        XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                        newTXML.SetNodeValue("response", PatientID);//患者病案号
                        XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                        newTXML.SetNodeValue("response", FeeType);//费种
                        XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                        newTXML.SetNodeValue("response", FeeItem);//缴费项目
                        XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                        newTXML.SetNodeValue("response", DepartmentName);//科室名称
                        XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                        newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                        XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                        newTXML.SetNodeValue("response", DoctorName);//医师姓名
                        XmlElement Balance = newTXML.CreateNode("Balance", "");
                        newTXML.SetNodeValue("response", Balance);//卡内余额
                        strxml = newTXML.GetXmlString();
                        AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：" + strxml, "接口出入参", "挂号");
                        return strxml;
                    }
                    // A patient whose charge type text contains "北京" is refused, and the message
                    // echoes that charge type in brackets. The first patient row decides.
                    if (TodoPatInfo.Rows[0]["CHARGE_TYPE"].ToString().IndexOf("北京") >= 0)
                    {
                        //返回结果 1,个人基本信息,2挂号信息
                        XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                        newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                        XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "该患者类型不在自助挂号范围之内，不允许挂号！【" + TodoPatInfo.Rows[0]["CHARGE_TYPE"].ToString() + "】");
                        newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                        XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                        newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                        XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                        newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                        XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                        newTXML.SetNodeValue("response", DoctorID);//医师编号
                        XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                        newTXML.SetNodeValue("response", SeeTime);//就诊时间
                        XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                        newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                        XmlElement RegType = newTXML.CreateNode("RegType", "");
                        newTXML.SetNodeValue("response", RegType);//号种
                        XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                        newTXML.SetNodeValue("response", PatientName);//患者姓名
                        XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                        newTXML.SetNodeValue("response", PatientID);//患者病案号
                        XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                        newTXML.SetNodeValue("response", FeeType);//费种
                        XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                        newTXML.SetNodeValue("response", FeeItem);//缴费项目
                        XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                        newTXML.SetNodeValue("response", DepartmentName);//科室名称
                        XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                        newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                        XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                        newTXML.SetNodeValue("response", DoctorName);//医师姓名
                        XmlElement Balance = newTXML.CreateNode("Balance", "");
                        newTXML.SetNodeValue("response", Balance);//卡内余额
                        strxml = newTXML.GetXmlString();
                        AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：" + strxml, "接口出入参", "挂号");
                        return strxml;
                    }
                    #endregion

                    #region 插入挂号信息
                    //挂号信息
                    ToOraclSql ToOraclSql1 = new ToOraclSql();
                    ToOraclSql1.SetTableName("clinic_master");
                    // The third argument "2" is passed wherever the value is an SQL expression
                    // such as to_date(...) or SYSDATE rather than a plain value.
                    ToOraclSql1.SetInsert("visit_date", "to_date('" + sqlRegDate + "','YYYY/MM/DD')", "2");//挂号日期*
                    //获得診號
                    string sqlVisitNo = @"select outpadm.visit_no.nextval  visit_no1 from dual";
                    DataTable dtVisitNo = null;
                    // Draws up to 100 sequence values and stops at the first one not already used
                    // as visit_no on that visit date in either clinic_master or
                    // outp_counsel_patient_source. Setting i to 100 ends the loop early. Example:
                    // if 41 and 42 are taken for that date but 43 is free, three passes run and 43
                    // is kept.
                    for (int i = 0; i < 100; i++)
                    {
                        dtVisitNo = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sqlVisitNo);
                        string sql22 = " select  * from  clinic_master  where  visit_date=to_date('" + sqlRegDate + "','YYYY/MM/DD') and visit_no='" + dtVisitNo.Rows[0]["visit_no1"].ToString() + "'";
                        DataTable dt14 = null;
                        dt14 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sql22);
                        string sql23 = @"  select   * from   outp_counsel_patient_source where  visit_date=to_date('" + sqlRegDate + "','YYYY/MM/DD') and visit_no='" + dtVisitNo.Rows[0]["visit_no1"].ToString() + @"'";
                        DataTable dt24 = null;
                        dt24 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sql23);
                        if ((dt14 != null && dt14.Rows.Count > 0) || (dt24 != null && dt24.Rows.Count > 0))
                        {

                        }
                        else
                        {
                            i = 100;
                        }
                    }
                    // regflow takes the last value drawn by the loop. The same value feeds
                    // visit_no, CLINIC_NO, the nurse station row and the read-back query.
                    regflow = dtVisitNo.Rows[0]["visit_no1"].ToString();
                    ToOraclSql1.SetInsert("visit_no", regflow, "2");//就诊号*
                    ToOraclSql1.SetInsert("clinic_label", regTypeID, "0");//号类
                    // card_no on the registration row is filled only for payment code "2".
                    if (PayTypeID1.Equals("2"))
                    {
                        ToOraclSql1.SetInsert("card_no", cardno, "0");//预缴卡号
                    }
                    ToOraclSql1.SetInsert("visit_time_desc", regDesc, "0");//号源标识*
                    // serial_no stores current_no as read before the counter update that is added
                    // to the batch further down.
                    ToOraclSql1.SetInsert("serial_no", TodoInfo.Rows[0]["current_no"].ToString(), "0");//预约序号*
                    ToOraclSql1.SetInsert("patient_id", patientid, "0");//患者编号*
                    ToOraclSql1.SetInsert("name", TodoPatInfo.Rows[0]["name"].ToString(), "0");//姓名*
                    ToOraclSql1.SetInsert("name_phonetic", "", "0");//拼音
                    ToOraclSql1.SetInsert("sex", TodoPatInfo.Rows[0]["sex"].ToString(), "0");//性别*
                    int Age = 0;
                    // If the stored birth date fails to parse, or GetAge throws, the age stays 0
                    // and registration continues.
                    try
                    {
                        Age = GetAge(DateTime.Parse(TodoPatInfo.Rows[0]["date_of_birth"].ToString()));
                    }
                    catch (Exception e)
                    {
                        Age = 0;
                    }
                    // Logs the raw birth date text next to the computed age, so a stored age of 0
                    // can be traced back to its input.
                    AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：年龄计算来的" + TodoPatInfo.Rows[0]["date_of_birth"].ToString() + "结果为：" + Age, "接口出入参", "挂号");
                    ToOraclSql1.SetInsert("age", Age.ToString(), "0");//年龄*
                    // identity, insurance_no and first_visit_indicator are fixed values for every
                    // self-service registration, whatever the request says.
                    ToOraclSql1.SetInsert("identity", "一般人员", "0");//身份
                    ToOraclSql1.SetInsert("charge_type", TodoPatInfo.Rows[0]["charge_type"].ToString(), "0");//费别*
                    ToOraclSql1.SetInsert("insurance_no", "", "0");//医保号
                    // Clinic type, department and doctor come from the first department row, not
                    // from the DeptID and DoctorID sent in the request.
                    ToOraclSql1.SetInsert("clinic_type", DeptInfo.Rows[0]["CLINIC_TYPE"].ToString(), "0");//挂号级别*
                    ToOraclSql1.SetInsert("first_visit_indicator", "1", "0");//初诊*
                    ToOraclSql1.SetInsert("visit_dept", DeptInfo.Rows[0]["clinic_dept"].ToString(), "0");//就诊科室*
                    ToOraclSql1.SetInsert("doctor", DeptInfo.Rows[0]["doctor"].ToString(), "0");//医生*
                    // The timestamp text uses the same field order as the to_date mask, so the
                    // column receives the server's current local time to the second.
                    ToOraclSql1.SetInsert("registering_date", "to_date('" + GetNowDate("yyyy/MM/dd HH:mm:ss") + "','yyyy/mm/dd hh24:mi:ss')", "2");//操作日期
                    // Only the first "挂号费" row counts. Its price goes into regist_fee and into
                    // clinicCharge; a price that fails float.Parse adds nothing to clinicCharge
                    // but is still written as regist_fee. Without a matching row, regist_fee is
                    // written as 0.00.
                    DataRow[] drRegFee = FeeInfo.Select(" charge_item='挂号费' ");
                    float clinicCharge = 0;
                    string zhenliao = "0.00";
                    if (drRegFee != null && drRegFee.Length > 0)
                    {
                        ToOraclSql1.SetInsert("regist_fee", drRegFee[0]["price"].ToString(), "0");//挂号费*
                        try
                        {
                            clinicCharge += float.Parse(drRegFee[0]["price"].ToString());
                        }
                        catch (Exception e)
                        {
                            clinicCharge += 0;
                        }
                    }
                    else
                    {
                        ToOraclSql1.SetInsert("regist_fee", "0.00", "0");//挂号费*
                    }

                    // The same rule applies to the first "诊疗费" row, and zhenliao keeps its price
                    // text, or 0.00 if parsing fails. Example: prices 5 and 10 give clinicCharge
                    // 15, which the request's fee total must reach.
                    DataRow[] drClinicFee = FeeInfo.Select(" charge_item='诊疗费' ");
                    if (drClinicFee != null && drClinicFee.Length > 0)
                    {
                        ToOraclSql1.SetInsert("clinic_fee", drClinicFee[0]["price"].ToString(), "0");//诊疗费*
                        try
                        {
                            clinicCharge += float.Parse(drClinicFee[0]["price"].ToString());
                            zhenliao = drClinicFee[0]["price"].ToString();
                        }
                        catch (Exception e)
                        {
                            clinicCharge += 0;
                            zhenliao = "0.00";
                        }
                    }
                    else
                    {
                        ToOraclSql1.SetInsert("clinic_fee", "0.00", "0");//诊疗费*
                    }
                    // Sums the amounts of the patient's unused receipts on this card that have
                    // visit_id '0'. The CASE turns a null sum into 0, so the query returns one row
                    // even when no receipts match.
                    string strSql1 = @"select (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt  where patient_id='" + sqlPatientID + "' and card_no='" + sqlCardNO + "' and used_flag='0' and  visit_id='0'";
                    DataTable dt1 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSql1);
                    //验证预交宝余额
                    if ((dt1 == null || dt1.Rows.Count <= 0) && PayTypeID1.Equals("2"))
                    {
                        //返回结果 1,个人基本信息,2挂号信息
                        XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                        newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                        XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "余额不足");
                        newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                        XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                        newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                        XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                        newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                        XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                        newTXML.SetNodeValue("response", DoctorID);//医师编号
                        XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                        newTXML.SetNodeValue("response", SeeTime);//就诊时间
                        XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                        newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                        XmlElement RegType = newTXML.CreateNode("RegType", "");
                        newTXML.SetNodeValue("response", RegType);//号种
                        XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                        newTXML.SetNodeValue("response", PatientName);//患者姓名
                        XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                        newTXML.SetNodeValue("response", PatientID);//患者病案号
                        XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                        newTXML.SetNodeValue("response", FeeType);//费种
                        XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                        newTXML.SetNodeValue("response", FeeItem);//缴费项目
                        XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                        newTXML.SetNodeValue("response", DepartmentName);//科室名称
                        XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                        newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                        XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                        newTXML.SetNodeValue("response", DoctorName);//医师姓名
                        XmlElement Balance = newTXML.CreateNode("Balance", "");
                        newTXML.SetNodeValue("response", Balance);//卡内余额
                        strxml = newTXML.GetXmlString();
                        AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：" + strxml, "接口出入参", "挂号");
                        return strxml;
                    }
                    if (PayTypeID1.Equals("2"))
                    {
                        // Compares the balance with the request's fee total fy, not with
                        // clinicCharge. Example: a balance of 10.00 against fy 15.00 is refused
                        // with "余额不足", while a balance of 15.00 passes.
                        if (decimal.Parse(dt1.Rows[0]["amount"].ToString()) < decimal.Parse(fy.ToString()))
                        {
                            //返回结果 1,个人基本信息,2挂号信息
                            XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                            newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                            XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "余额不足");
                            newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                            XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                            newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                            XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                            newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                            XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                            newTXML.SetNodeValue("response", DoctorID);//医师编号
                            XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                            newTXML.SetNodeValue("response", SeeTime);//就诊时间
                            XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                            newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                            XmlElement RegType = newTXML.CreateNode("RegType", "");
                            newTXML.SetNodeValue("response", RegType);//号种
                            XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                            newTXML.SetNodeValue("response", PatientName);//患者姓名
                            XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                            newTXML.SetNodeValue("response", PatientID);//患者病案号
                            XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                            newTXML.SetNodeValue("response", FeeType);//费种
                            XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                            newTXML.SetNodeValue("response", FeeItem);//缴费项目
                            XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                            newTXML.SetNodeValue("response", DepartmentName);//科室名称
                            XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                            newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                            XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                            newTXML.SetNodeValue("response", DoctorName);//医师姓名
                            XmlElement Balance = newTXML.CreateNode("Balance", "");
                            newTXML.SetNodeValue("response", Balance);//卡内余额
                            strxml = newTXML.GetXmlString();
                            AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：" + strxml, "接口出入参", "挂号");
                            return strxml;
                        }
                    }

                    #region 验证预交宝余额
                    // lstSql gathers every write for this registration so they are handed to
                    // ExecuteSqlIn together after all checks pass. No table changes before that
                    // call, although sequence values are already consumed.
                    string strSql = "";
                    List<string> lstSql = new List<string>();
                    // Registration goes ahead only if the request's fee total covers the
                    // registration charge; otherwise the else branch answers "费用小于挂号费！". Example:
                    // fy 15.00 against clinicCharge 15 passes, and fy 10.00 is refused.
                    // clinicCharge is a float and is converted to decimal through its string form.
                    if (fy >= decimal.Parse(clinicCharge.ToString()))
                    {
                        // Status 1, other fee 0.00 and the summed charge are written only on this
                        // path. These columns never appear in a refused request because it returns
                        // first.
                        ToOraclSql1.SetInsert("registration_status", "1", "0");//挂号状态*
                        ToOraclSql1.SetInsert("other_fee", "0.00", "0");//其他费用*
                        ToOraclSql1.SetInsert("clinic_charge", clinicCharge.ToString(), "0");//应缴金额==卡内余额
                        // xiaofei is the amount still to be taken from prepayment receipts. It
                        // shrinks as older receipts are used up.
                        decimal xiaofei = decimal.Parse(clinicCharge.ToString());
                        //扣除预交金
                        strSql = @" select  * from  prepayment_rcpt   where patient_id='" + sqlPatientID + "' and card_no='" + sqlCardNO + "'  and  amount>0 and used_flag='0' and   visit_id='0' order by  transact_date";
                        // Receipts are ordered by transact_date, so the oldest unused positive
                        // receipts are consumed first.
                        DataTable dt2 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSql);
                        // Runs only for payment code "2". A receipt smaller than what remains is
                        // marked used and subtracted. The first receipt that covers the rest is
                        // marked used, any surplus is reissued as a new "结余" receipt, and the loop
                        // ends. Example: receipts of 30 then 50 with xiaofei 60: the 30 is used,
                        // leaving 30; the 50 is used and a new receipt for 20 is added.
                        for (int i = 0; i < dt2.Rows.Count && PayTypeID1.Equals("2"); i++)
                        {
                            DataRow drYJB = dt2.Rows[i];
                            string strsqlidYJB = "SELECT  SEQ_RCPT_ZZJ.NEXTVAL rmnu from dual";
                            // A sequence value is drawn on every pass but only used when a surplus
                            // receipt is created.
                            DataTable IDinfoYJB = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strsqlidYJB);

                            if (decimal.Parse(dt2.Rows[i]["amount"].ToString()) >= xiaofei)
                            {
                                // The used flag is set by receipt number and patient, both taken
                                // from the row being consumed.
                                lstSql.Add(@"update prepayment_rcpt  set used_flag='1' where rcpt_no='" + drYJB["rcpt_no"].ToString() + @"' and patient_id='" + drYJB["patient_id"].ToString() + @"' ");
                                if (decimal.Parse(dt2.Rows[i]["amount"].ToString()) > xiaofei)
                                {
                                    ToOraclSql ToOraclSqlYJB = new ToOraclSql();
                                    ToOraclSqlYJB.SetTableName("prepayment_rcpt");
                                    ToOraclSqlYJB.SetInsert("PATIENT_ID", patientid, "0");
                                    // The new receipt number is "ZA" followed by the sequence
                                    // value passed through SystemGetID.Get36Coding with length 6.
                                    ToOraclSqlYJB.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(IDinfoYJB.Rows[0]["rmnu"].ToString(), 6), "0");
                                    // The surplus is the receipt amount minus what was still owed.
                                    // In the example above, 50 minus 30 gives 20, which stays
                                    // unused on the same card.
                                    ToOraclSqlYJB.SetInsert("AMOUNT", (decimal.Parse(dt2.Rows[i]["amount"].ToString()) - xiaofei).ToString(), "0");
                                    ToOraclSqlYJB.SetInsert("TRANSACT_TYPE", "结余", "0");
                                    ToOraclSqlYJB.SetInsert("PAY_WAY", paytype, "0");
                                    ToOraclSqlYJB.SetInsert("TRANSACT_DATE", "SYSDATE", "2");
                                    ToOraclSqlYJB.SetInsert("OPERATOR_NO", userid, "0");
                                    ToOraclSqlYJB.SetInsert("VISIT_ID", "0", "0");
                                    ToOraclSqlYJB.SetInsert("USED_FLAG", "0", "0");
                                    ToOraclSqlYJB.SetInsert("CARD_NO", drYJB["CARD_NO"].ToString(), "1");
                                    lstSql.Add(ToOraclSqlYJB.GetInsert());
                                }
                                // Setting i to the row count ends the loop once the remaining
                                // charge is covered.
                                i = dt2.Rows.Count;
                            }
                            else
                            {
                                xiaofei -= decimal.Parse(drYJB["AMOUNT"].ToString());
                                lstSql.Add("update prepayment_rcpt  set used_flag='1' where rcpt_no='" + drYJB["rcpt_no"].ToString() + "' and patient_id='" + drYJB["patient_id"].ToString() + "' ");
                            }
                        }
                        // One more sequence value numbers the settlement receipt written below. It
                        // is drawn even when that receipt is not created.
                        string strsqlid = "SELECT  SEQ_RCPT_ZZJ.NEXTVAL rmnu from dual";
                        DataTable IDinfo = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strsqlid);
                        // For prepayment, a "结算" receipt records the deduction as the negated
                        // registration charge, already marked used, on the card number from the
                        // request.
                        if (PayTypeID1.Equals("2"))
                        {
                            ToOraclSql ToOraclSqlYJB = new ToOraclSql();
                            ToOraclSqlYJB.SetTableName("prepayment_rcpt");
                            ToOraclSqlYJB.SetInsert("PATIENT_ID", patientid, "0");
                            ToOraclSqlYJB.SetInsert("RCPT_NO", "ZA" + SystemGetID.Get36Coding(IDinfo.Rows[0]["rmnu"].ToString(), 6), "0");
                            // The minus sign is prefixed to the text form of clinicCharge.
                            // Example: a charge of 15 is stored as -15.
                            ToOraclSqlYJB.SetInsert("AMOUNT", "-" + clinicCharge.ToString(), "0");
                            ToOraclSqlYJB.SetInsert("TRANSACT_TYPE", "结算", "0");
                            ToOraclSqlYJB.SetInsert("PAY_WAY", paytype, "0");
                            ToOraclSqlYJB.SetInsert("TRANSACT_DATE", "SYSDATE", "2");
                            ToOraclSqlYJB.SetInsert("OPERATOR_NO", userid, "0");
                            ToOraclSqlYJB.SetInsert("VISIT_ID", "0", "0");
                            ToOraclSqlYJB.SetInsert("USED_FLAG", "1", "0");
                            ToOraclSqlYJB.SetInsert("CARD_NO", cardno, "1");
                            lstSql.Add(ToOraclSqlYJB.GetInsert());
                        }
                    }
                    else
                    {
                        //返回结果 1,个人基本信息,2挂号信息
                        XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                        newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                        XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "费用小于挂号费！");
                        newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                        XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                        newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                        XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                        newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                        XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                        newTXML.SetNodeValue("response", DoctorID);//医师编号
                        XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                        newTXML.SetNodeValue("response", SeeTime);//就诊时间
                        XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                        newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                        XmlElement RegType = newTXML.CreateNode("RegType", "");
                        newTXML.SetNodeValue("response", RegType);//号种
                        XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                        newTXML.SetNodeValue("response", PatientName);//患者姓名
                        XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                        newTXML.SetNodeValue("response", PatientID);//患者病案号
                        XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                        newTXML.SetNodeValue("response", FeeType);//费种
                        XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                        newTXML.SetNodeValue("response", FeeItem);//缴费项目
                        XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                        newTXML.SetNodeValue("response", DepartmentName);//科室名称
                        XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                        newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                        XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                        newTXML.SetNodeValue("response", DoctorName);//医师姓名
                        XmlElement Balance = newTXML.CreateNode("Balance", "");
                        newTXML.SetNodeValue("response", Balance);//卡内余额
                        strxml = newTXML.GetXmlString();
                        AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：" + strxml, "接口出入参", "挂号");
                        return strxml;
                    }
                    #endregion


                    #region 挂号信息处理
                    // CLINIC_NO is the registration date formatted yyyyMMdd followed by the visit
                    // number left-padded with zeros to four digits. Example: visit number 37 gives
                    // the eight date digits then 0037; a number longer than four digits is kept
                    // whole.
                    string clinicNo = System.DateTime.Parse(regDate).ToString("yyyyMMdd") + dtVisitNo.Rows[0]["visit_no1"].ToString().PadLeft(4, '0');
                    ToOraclSql1.SetInsert("CLINIC_NO", clinicNo, "0");
                    // The operator is the UserID from the request. Mode code, source fields, the
                    // self-service flag and the zeroed payment amounts are fixed values.
                    ToOraclSql1.SetInsert("operator", userid, "0");
                    ToOraclSql1.SetInsert("mode_code", "Z", "0");
                    ToOraclSql1.SetInsert("card_name", "", "0");
                    ToOraclSql1.SetInsert("mr_provided_indicator", "0", "0");
                    ToOraclSql1.SetInsert("patient_source", "无", "0");
                    ToOraclSql1.SetInsert("media_source", "无", "0");
                    ToOraclSql1.SetInsert("clinic_self", "1", "0");
                    ToOraclSql1.SetInsert("PAY_WAY", paytype, "0");
                    ToOraclSql1.SetInsert("trade_no", "", "0");
                    ToOraclSql1.SetInsert("fund_fee", "0.00", "0");//待支付*
                    ToOraclSql1.SetInsert("cash_fee", "0.00", "0");//实际支付*
                    ToOraclSql1.SetInsert("self_fee", "0.00", "0");//自理金额*
                    ToOraclSql1.SetInsert("insur_flag", "0", "0");//交易是否对接医保

                    // The next arrival number for this date, label and session is the current
                    // maximum plus one. With no earlier rows, MAX is null and the column reads as
                    // an empty string.
                    string strSQL = @"select max(serial_no_actual)+1 aa from clinic_master  where visit_date=to_date('" + sqlRegDate + @"','yyyy/mm/dd')
                    and clinic_label = '" + sqlRegTypeID + "' and visit_time_desc = '" + sqlRegDesc + "'";
                    DataTable dtXHActual = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSQL);
                    // Arrival numbers are assigned only when the registration date is today by the
                    // server clock. For other dates serial_no_actual is written empty, so SeeNO in
                    // the reply is empty too.
                    if (System.DateTime.Parse(regDate).ToString("yyyy-MM-dd").Equals(System.DateTime.Now.ToString("yyyy-MM-dd")))
                    {
                        if (dtXHActual != null && dtXHActual.Rows.Count > 0)
                        {
                            // An empty aa means no earlier arrival number exists for this session,
                            // so numbering starts at 1.
                            if (dtXHActual.Rows[0]["aa"].ToString().Equals(""))
                            {
                                ToOraclSql1.SetInsert("serial_no_actual", "1", "1");//到诊序号
                            }
                            else
                            {
                                ToOraclSql1.SetInsert("serial_no_actual", dtXHActual.Rows[0]["aa"].ToString(), "1");
                            }
                        }
                        else
                        {
                            ToOraclSql1.SetInsert("serial_no_actual", "1", "1");
                        }
                    }
                    else
                    {
                        ToOraclSql1.SetInsert("serial_no_actual", "", "1");
                    }
                    // The clinic_master insert follows the receipt statements, and the slot
                    // counter update and the nurse station insert follow it.
                    lstSql.Add(ToOraclSql1.GetInsert());
                    #endregion
                    #region 预约、挂号
                    //挂号
                    lstSql.Add(@"update clinic_for_regist set current_no=current_no+1,registration_num=nvl(registration_num,0)+1
                    where  clinic_date = to_date('" + sqlRegDate + @"', 'YYYY-MM-DD')
                    AND CLINIC_LABEL = '" + sqlRegTypeID + "' AND TIME_DESC = '" + sqlRegDesc + "'");
                    #endregion
                    #region  插入护士站信息
                    // A fresh builder for the nurse station table replaces the one in the same
                    // variable. The clinic_master statement has already been copied into lstSql as
                    // text.
                    ToOraclSql1 = new ToOraclSql();
                    ToOraclSql1.SetTableName("TB_RegistrationResolve");
                    ToOraclSql1.SetInsert("VISIT_DATE", "to_date('" + sqlRegDate + "','YYYY/MM/DD')", "2");
                    //时段描述
                    switch (regDesc)
                    {
                        case ""://""
                        case "空"://""
                            ToOraclSql1.SetInsert("VISIT_TEXT", "", "0");
                            break;
                        case "昼夜":
                            ToOraclSql1.SetInsert("VISIT_TEXT", "7:00-24:00", "0");
                            break;
                        case "上午":
                            ToOraclSql1.SetInsert("VISIT_TEXT", "7:00-12:00", "0");
                            break;
                        case "白天":
                            ToOraclSql1.SetInsert("VISIT_TEXT", "7:00-17:00", "0");
                            break;
                        case "下午":
                            ToOraclSql1.SetInsert("VISIT_TEXT", "14:00-17:00", "0");
                            break;
                        case "停诊":
                            ToOraclSql1.SetInsert("VISIT_TEXT", "0:00-0:00", "0");
                            break;
                    }
                    // VISIT_NO ties the nurse station row to the same visit number used in
                    // clinic_master.
                    ToOraclSql1.SetInsert("VISIT_NO", dtVisitNo.Rows[0]["visit_no1"].ToString(), "1");
                    lstSql.Add(ToOraclSql1.GetInsert());
                    #endregion
                    // The whole list runs on one connection opened by InitDB and closed by
                    // CloseDB. The count returned by ExecuteSqlIn decides between the success and
                    // failure replies.
                    ToOracleObj ToOracleObj1 = new ToOracleObj();
                    ToOracleObj1.InitDB();
                    int rowsAffected = ToOracleObj1.ExecuteSqlIn(lstSql);
                    // Each statement is logged after execution, under the "语句记录" category,
                    // whatever the outcome.
                    foreach (string reSql in lstSql)
                    {
                        AddLog.AddTxt("接口名称：DoReg挂号拼接：" + reSql, "语句记录", "挂号");
                    }

                    ToOracleObj1.CloseDB();
                    // Any positive count is treated as success.
                    if (rowsAffected > 0)
                    {
                        #region 输出挂号结果
                        // Reads the new registration back by patient, date, label, session and
                        // visit number, so the reply shows stored values such as CLINIC_NO and the
                        // arrival number. If no row comes back, Rows[0] throws and the catch
                        // handler answers instead.
                        string strRegInfo = "select  * from  clinic_master  where patient_id='" + sqlPatientID + "' and visit_date=to_date('" + sqlRegDate + "','yyyy-mm-dd') and clinic_label='" + sqlRegTypeID + "' and visit_time_desc='" + sqlRegDesc + @"'  and visit_no='" + regflow + @"'";
                        DataTable dtCode = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strRegInfo);
                        XmlElement ResultCode = newTXML.CreateNode("ResultCode", "0");
                        newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                        XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "挂号成功！");
                        newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                        // TranSerialNO and RegFlow both carry the stored CLINIC_NO.
                        XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", dtCode.Rows[0]["CLINIC_NO"].ToString());
                        newTXML.SetNodeValue("response", TranSerialNO);//交易流水号1 挂号 2支付
                        XmlElement RegFlow = newTXML.CreateNode("RegFlow", dtCode.Rows[0]["CLINIC_NO"].ToString());
                        newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                        // SeeTime joins the default string form of the stored visit date with the
                        // session text.
                        XmlElement SeeTime = newTXML.CreateNode("SeeTime", "日期：" + dtCode.Rows[0]["VISIT_DATE"].ToString() + " 时段：" + dtCode.Rows[0]["VISIT_TIME_DESC"].ToString());
                        newTXML.SetNodeValue("response", SeeTime);//就诊时间
                        // SeeNO is the arrival number; it is empty for registrations on dates
                        // other than today.
                        XmlElement SeeNO = newTXML.CreateNode("SeeNO", dtCode.Rows[0]["SERIAL_NO_ACTUAL"].ToString());
                        newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                        XmlElement RegType = newTXML.CreateNode("RegType", dtCode.Rows[0]["CLINIC_TYPE"].ToString());
                        newTXML.SetNodeValue("response", RegType);//号种
                        XmlElement PatientName = newTXML.CreateNode("PatientName", dtCode.Rows[0]["NAME"].ToString());
                        newTXML.SetNodeValue("response", PatientName);//患者姓名
                        XmlElement PatientID = newTXML.CreateNode("PatientID", patientid);
                        newTXML.SetNodeValue("response", PatientID);//患者病案号
                        XmlElement FeeType = newTXML.CreateNode("FeeType", dtCode.Rows[0]["CHARGE_TYPE"].ToString());
                        newTXML.SetNodeValue("response", FeeType);//费种
                        XmlElement FeeItem = newTXML.CreateNode("FeeItem", dtCode.Rows[0]["CLINIC_LABEL"].ToString());
                        newTXML.SetNodeValue("response", FeeItem);//缴费项目
                        // The department name in the reply is CLINIC_POSITION from the clinic
                        // label's index row, and DepartmentAddress is empty in both branches.
                        string clinicsql = "SELECT  *  FROM    CLINIC_INDEX   WHERE  CLINIC_LABEL='" + dtCode.Rows[0]["CLINIC_LABEL"].ToString() + "' ";
                        DataTable dtDept = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(clinicsql);
                        if (dtDept != null && dtDept.Rows.Count > 0)
                        {
                            XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", dtDept.Rows[0]["CLINIC_POSITION"].ToString());
                            newTXML.SetNodeValue("response", DepartmentName);//科室名称
                            XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                            newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                        }
                        else
                        {
                            XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                            newTXML.SetNodeValue("response", DepartmentName);//科室名称
                            XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                            newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                        }
                        // Looks up the doctor by USER_NAME within the visit department. On a
                        // match, DoctorID is its input_code and DoctorName its NAME; otherwise the
                        // raw DOCTOR value becomes DoctorID with an empty name. On this path both
                        // elements come after the department fields, unlike in the error
                        // responses.
                        string doctorSql = "select * from STAFF_DICT where USER_NAME = '" + dtCode.Rows[0]["DOCTOR"].ToString() + "' and dept_code = '" + dtCode.Rows[0]["VISIT_DEPT"].ToString() + "'";
                        DataTable dtDoctor = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(doctorSql);
                        if (dtDoctor != null && dtDoctor.Rows.Count > 0)
                        {
                            XmlElement DoctorID = newTXML.CreateNode("DoctorID", dtDoctor.Rows[0]["input_code"].ToString());
                            newTXML.SetNodeValue("response", DoctorID);//医师编号
                            XmlElement DoctorName = newTXML.CreateNode("DoctorName", dtDoctor.Rows[0]["NAME"].ToString());
                            newTXML.SetNodeValue("response", DoctorName);//医师姓名
                        }
                        else
                        {
                            XmlElement DoctorID = newTXML.CreateNode("DoctorID", dtCode.Rows[0]["DOCTOR"].ToString());
                            newTXML.SetNodeValue("response", DoctorID);//医师编号
                            XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                            newTXML.SetNodeValue("response", DoctorName);//医师姓名
                        }
                        
                        // Balance in the reply is recomputed after the batch with the same query
                        // as the earlier balance check, so for prepayment it already reflects the
                        // deduction.
                        strSql = @"select (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt  where patient_id='" + sqlPatientID + "' and card_no='" + sqlCardNO + "' and used_flag='0' and   visit_id='0'";
                        DataTable dt11 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSql);
                        if (dt11 != null && dt11.Rows.Count > 0)
                        {
                            XmlElement Balance = newTXML.CreateNode("Balance", dt11.Rows[0]["amount"].ToString());
                            newTXML.SetNodeValue("response", Balance);//卡内余额
                        }
                        else
                        {
                            XmlElement Balance = newTXML.CreateNode("Balance", "0.00");
                            newTXML.SetNodeValue("response", Balance);//卡内余额
                        }
                        #endregion
                    }
                    else
                    {
                        //返回结果 1,个人基本信息,2挂号信息
                        XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                        newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                        // The batch reported no affected rows, so nothing is read back. Control
                        // continues to the shared log and return.
                        XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "挂号失败，写入数据库失败！");
                        newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                        XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                        newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                        XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                        newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                        XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                        newTXML.SetNodeValue("response", DoctorID);//医师编号
                        XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                        newTXML.SetNodeValue("response", SeeTime);//就诊时间
                        XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                        newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                        XmlElement RegType = newTXML.CreateNode("RegType", "");
                        newTXML.SetNodeValue("response", RegType);//号种
                        XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                        newTXML.SetNodeValue("response", PatientName);//患者姓名
                        XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                        newTXML.SetNodeValue("response", PatientID);//患者病案号
                        XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                        newTXML.SetNodeValue("response", FeeType);//费种
                        XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                        newTXML.SetNodeValue("response", FeeItem);//缴费项目
                        XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                        newTXML.SetNodeValue("response", DepartmentName);//科室名称
                        XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                        newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                        XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                        newTXML.SetNodeValue("response", DoctorName);//医师姓名
                        XmlElement Balance = newTXML.CreateNode("Balance", "");
                        newTXML.SetNodeValue("response", Balance);//卡内余额
                    }
                    #endregion
                }
                else
                {
                    // No slot row exists for the requested date, label and session, so nothing was
                    // written.
                    XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                    newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                    XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "挂号失败，未查询到有效号源！");
                    newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                    XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                    newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                    XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                    newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                    XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                    newTXML.SetNodeValue("response", DoctorID);//医师编号
                    XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                    newTXML.SetNodeValue("response", SeeTime);//就诊时间
                    XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                    newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                    XmlElement RegType = newTXML.CreateNode("RegType", "");
                    newTXML.SetNodeValue("response", RegType);//号种
                    XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                    newTXML.SetNodeValue("response", PatientName);//患者姓名
                    XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                    newTXML.SetNodeValue("response", PatientID);//患者病案号
                    XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                    newTXML.SetNodeValue("response", FeeType);//费种
                    XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                    newTXML.SetNodeValue("response", FeeItem);//缴费项目
                    XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                    newTXML.SetNodeValue("response", DepartmentName);//科室名称
                    XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                    newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                    XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                    newTXML.SetNodeValue("response", DoctorName);//医师姓名
                    XmlElement Balance = newTXML.CreateNode("Balance", "");
                    newTXML.SetNodeValue("response", Balance);//卡内余额
                }
                #endregion
            }
            catch (Exception e)
            {
                XmlElement ResultCode = newTXML.CreateNode("ResultCode", "-1");
                newTXML.SetNodeValue("response", ResultCode);//成功返回0，失败返回-1
                // Any exception in the steps above lands here. ErrorMsg carries the full exception
                // text, including the stack trace, and control continues to the shared log and
                // return.
                XmlElement ErrorMsg = newTXML.CreateNode("ErrorMsg", "系统错误："+e.ToString());
                newTXML.SetNodeValue("response", ErrorMsg);//异常信息
                XmlElement TranSerialNO = newTXML.CreateNode("TranSerialNO", "");
                newTXML.SetNodeValue("response", TranSerialNO);//交易流水号
                XmlElement RegFlow = newTXML.CreateNode("RegFlow", "");
                newTXML.SetNodeValue("response", RegFlow);//挂号流水号
                XmlElement DoctorID = newTXML.CreateNode("DoctorID", "");
                newTXML.SetNodeValue("response", DoctorID);//医师编号
                XmlElement SeeTime = newTXML.CreateNode("SeeTime", "");
                newTXML.SetNodeValue("response", SeeTime);//就诊时间
                XmlElement SeeNO = newTXML.CreateNode("SeeNO", "");
                newTXML.SetNodeValue("response", SeeNO);//挂号排队号
                XmlElement RegType = newTXML.CreateNode("RegType", "");
                newTXML.SetNodeValue("response", RegType);//号种
                XmlElement PatientName = newTXML.CreateNode("PatientName", "");
                newTXML.SetNodeValue("response", PatientName);//患者姓名
                XmlElement PatientID = newTXML.CreateNode("PatientID", "");
                newTXML.SetNodeValue("response", PatientID);//患者病案号
                XmlElement FeeType = newTXML.CreateNode("FeeType", "");
                newTXML.SetNodeValue("response", FeeType);//费种
                XmlElement FeeItem = newTXML.CreateNode("FeeItem", "");
                newTXML.SetNodeValue("response", FeeItem);//缴费项目
                XmlElement DepartmentName = newTXML.CreateNode("DepartmentName", "");
                newTXML.SetNodeValue("response", DepartmentName);//科室名称
                XmlElement DepartmentAddress = newTXML.CreateNode("DepartmentAddress", "");
                newTXML.SetNodeValue("response", DepartmentAddress);//科室地址
                XmlElement DoctorName = newTXML.CreateNode("DoctorName", "");
                newTXML.SetNodeValue("response", DoctorName);//医师姓名
                XmlElement Balance = newTXML.CreateNode("Balance", "");
                newTXML.SetNodeValue("response", Balance);//卡内余额
            }
            // Shared exit for the success, write failure, missing slot and exception paths. Checks
            // that return early serialize and log their own response.
            strxml = newTXML.GetXmlString();
            AddLog.AddTxt("接口名称：DoReg入参：" + logXML + "出参：" + strxml, "接口出入参", "挂号");
            return strxml;
        }


    }
}
