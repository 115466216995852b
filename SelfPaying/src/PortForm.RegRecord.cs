/*
 * Answers two XML-over-SOAP queries by running Oracle SQL and building an XML reply.
 * QueryRegRecord lists a patient's active registrations in a date range. QueryPreRegDoctorList
 * lists appointment time slots, with limits and remaining places, for one department on one day.
 * Both methods parse the request with ToXML, query through ToOracle.ExecuteSqlToDT, and treat a
 * null or empty table as failure. Every reply has a "response" node holding ResultCode, ErrorMsg
 * and a List of Item elements. Each call logs its request and reply text through AddLog before
 * returning the same reply string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using SystemModel.DisposeModel;
using DataModel;
using SystemModel;

namespace SelfPaying
{
    /// <summary>
    /// PortForm 的摘要说明
    /// </summary>
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns one Item per row of clinic_master that matches the patient, the date window and
        /// registration_status '1'. Each Item also draws on three lookups per row: the department
        /// from CLINIC_INDEX, the doctor from STAFF_DICT and the unused prepayment balance from
        /// prepayment_rcpt, so a result of N registrations costs 1 + 3N queries.
        /// </summary>
        [WebMethod(Description = "查询挂号记录")]
        public string QueryRegRecord(string strXML)
        {
            // The output document is created outside the try block so the catch block can still
            // write an error reply into it and the log and return after the try/catch always have
            // a document.
            ToXML outputxml = new ToXML();
            outputxml.CreatXml();
            try
            {
                ToXML paramsxml = new ToXML();
                paramsxml.CreatXml(strXML);
                // Each value is the first node matching its path under Request; the SQL below uses
                // only PatientID, StartDate and EndDate.
                var strTransCode = paramsxml.GetFirstValue("Request/TransCode");//交易编码
                var strPatientID = paramsxml.GetFirstValue("Request/PatientID");//病人编号
                var strStartDate = paramsxml.GetFirstValue("Request/StartDate");//时间区间开始时间
                var strEndDate = paramsxml.GetFirstValue("Request/EndDate");//时间区间结束时间
                var strUserID = paramsxml.GetFirstValue("Request/UserID");//操作员

                // StartDate and EndDate must be in yyyy-mm-dd form for TO_DATE; the window runs
                // from 00:00:01 on StartDate to 23:59:59 on EndDate, and each input is passed
                // through EscapeSqlLiteral before it is spliced into the quoted literal.
                var sql = @"select * from clinic_master  WHERE PATIENT_ID='" + EscapeSqlLiteral(strPatientID) + @"'  
                                  AND  REGISTERING_DATE>=TO_DATE('" + EscapeSqlLiteral(strStartDate) + " 0:00:01','yyyy-mm-dd hh24:mi:ss')" + @"
                                  and  REGISTERING_DATE<=TO_DATE('" + EscapeSqlLiteral(strEndDate) + " 23:59:59','yyyy-mm-dd hh24:mi:ss') and registration_status='1'";
                var dt = ToOracle.ExecuteSqlToDT(sql);
                // A null table and a table with zero rows are handled the same way, by the failure
                // branch that sets ResultCode -1.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // ResultCode "0" marks success; SetNodeValue attaches each node under
                    // "response" in call order, so ResultCode comes before ErrorMsg, which comes
                    // before List.
                    var retCode = outputxml.CreateNode("ResultCode", "0");
                    outputxml.SetNodeValue("response", retCode);

                    var retMsg = outputxml.CreateNode("ErrorMsg", "成功查询挂号记录！");
                    outputxml.SetNodeValue("response", retMsg);

                    // The List node is filled inside the loop and attached to "response" only
                    // after every row has been processed.
                    var list = outputxml.CreateNode("List");

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var dr = dt.Rows[i];

                        // Child elements are appended in a fixed order, and consumers reading by
                        // position depend on it: RegFlow, RegType, SeeTime, RegTime, SeeNO,
                        // patient fields, FeeType, FeeItem, department, doctor, TotalCost,
                        // PayTypeName.
                        var row = outputxml.CreateNode("Item");

                        //门诊流水号
                        var regFlow = outputxml.CreateNode("RegFlow", dr["CLINIC_NO"].ToString());
                        row.AppendChild(regFlow);

                        //挂号类型ID
                        var regType = outputxml.CreateNode("RegType", dr["CLINIC_TYPE"].ToString());
                        row.AppendChild(regType);

                        //挂号时段（就诊时间 日期格式为：yyyy-MM-dd）获取就诊时间所在的午别
                        var time_frame_no = outputxml.CreateNode("SeeTime", dr["VISIT_DATE"].ToString());
                        row.AppendChild(time_frame_no);

                        //挂号时间
                        var regtime = outputxml.CreateNode("RegTime", dr["REGISTERING_DATE"].ToString());
                        row.AppendChild(regtime);

                        //挂号序号
                        var seeno = outputxml.CreateNode("SeeNO", dr["SERIAL_NO"].ToString());
                        row.AppendChild(seeno);

                        //病人姓名
                        var patientname = outputxml.CreateNode("PatientName", dr["NAME"].ToString());
                        row.AppendChild(patientname);

                        //病人性别ID
                        var patientsex = outputxml.CreateNode("PatientSexID", dr["SEX"].ToString());
                        row.AppendChild(patientsex);

                        //病人年龄
                        var age = outputxml.CreateNode("PatientAge", dr["AGE"].ToString());
                        row.AppendChild(age);

                        //病人号
                        var patientid = outputxml.CreateNode("PatientID", dr["PATIENT_ID"].ToString());
                        row.AppendChild(patientid);

                        //费别ID
                        var feeType = outputxml.CreateNode("FeeType", dr["CHARGE_TYPE"].ToString());
                        row.AppendChild(feeType);

                        //收费项目代码（未处理：未知）
                        var feeItem = outputxml.CreateNode("FeeItem", dr["CLINIC_LABEL"].ToString());
                        row.AppendChild(feeItem);
                        //根据收费项目 查询基础数据表取值
                        string deptSql = "SELECT  *  FROM    CLINIC_INDEX   WHERE  CLINIC_LABEL='" + EscapeSqlLiteral(dr["CLINIC_LABEL"].ToString()) + @"' ";
                        // The clinic label of the registration selects its CLINIC_INDEX entry;
                        // only the first matching row is used, and its CLINIC_POSITION becomes
                        // DepartmentName.
                        var dtDept = ToOracle.ExecuteSqlToDT(deptSql);
                        // When no CLINIC_INDEX row matches, both department elements are still
                        // emitted with empty text, so every Item has the same set of elements.
                        if (dtDept != null && dtDept.Rows.Count > 0)
                        {
                            //挂号科室名称
                            var deptname = outputxml.CreateNode("DepartmentName", dtDept.Rows[0]["CLINIC_POSITION"].ToString());
                            row.AppendChild(deptname);

                            //挂号科室位置（未处理：未知）
                            var deptaddress = outputxml.CreateNode("DepartmentAddress", "");
                            row.AppendChild(deptaddress);
                        }
                        else
                        {

                            //挂号科室名称
                            var deptname = outputxml.CreateNode("DepartmentName", "");
                            row.AppendChild(deptname);

                            //挂号科室位置（未处理：未知）
                            var deptaddress = outputxml.CreateNode("DepartmentAddress", "");
                            row.AppendChild(deptaddress);
                        }
                        //医生代码（未处理：未知）
                        string doctorSql = "select * from STAFF_DICT where USER_NAME = '" + EscapeSqlLiteral(dr["DOCTOR"].ToString()) + @"' and dept_code = '" + EscapeSqlLiteral(dr["VISIT_DEPT"].ToString())+ @"'";
                        // The doctor is matched on both the DOCTOR value and VISIT_DEPT, so a
                        // doctor listed under another department code gives no match; only the
                        // first matching STAFF_DICT row is used.
                        var dtDoctor = ToOracle.ExecuteSqlToDT(doctorSql);
                        if (dtDoctor != null && dtDoctor.Rows.Count > 0)
                        {
                            // DoctorID takes user_name from STAFF_DICT, which equals the DOCTOR
                            // value the lookup matched on.
                            var docid = outputxml.CreateNode("DoctorID", dtDoctor.Rows[0]["user_name"].ToString());
                            row.AppendChild(docid);

                            //医生姓名
                            var docname = outputxml.CreateNode("DoctorName", dtDoctor.Rows[0]["name"].ToString());
                            row.AppendChild(docname);
                        }
                        else
                        {
                            var docid = outputxml.CreateNode("DoctorID", "");
                            row.AppendChild(docid);

                            //医生姓名
                            var docname = outputxml.CreateNode("DoctorName", "");
                            row.AppendChild(docname);
                        }
                        //总金额
                        string balanceSql = @"select (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt 
                            where patient_id='" + EscapeSqlLiteral(dr["PATIENT_ID"].ToString()) + @"'  and used_flag='0' and   visit_id='0'";
                        // Because sum() without GROUP BY returns exactly one row even when nothing
                        // matches, the CASE turns a null sum into 0; TotalCost is then the sum of
                        // unused (used_flag '0') receipts with visit_id '0' for this patient.
                        var dtBalance = ToOracle.ExecuteSqlToDT(balanceSql);
                        // The "0.00" fallback is used only when the query returns null; a patient
                        // with no matching receipts gets the value 0 from the SQL instead.
                        if (dtBalance !=null && dtBalance.Rows.Count>0)
                        {
                            var paytotal = outputxml.CreateNode("TotalCost", dtBalance.Rows[0]["amount"].ToString());
                            row.AppendChild(paytotal);
                        }
                        else
                        {
                            var paytotal = outputxml.CreateNode("TotalCost", "0.00");
                            row.AppendChild(paytotal);
                        }
                       

                        //支付方式名称（记录的操作员）
                        var paytypename = outputxml.CreateNode("PayTypeName", dr["PAY_WAY"].ToString());
                        // PayTypeName is copied from the PAY_WAY column of the registration row as
                        // is.
                        row.AppendChild(paytypename);

                        // Each finished Item is added to List only after all of its children, so
                        // an exception partway through a row leaves that row out, and the catch
                        // block then writes its own reply.
                        list.AppendChild(row);
                    }
                    // List is attached after ResultCode and ErrorMsg, so it is the last child of
                    // "response".
                    outputxml.SetNodeValue("response", list);
                }
                else
                {
                    // The same ResultCode -1 is used when no registrations match and when the
                    // query returns null; ErrorMsg is the only place the reply reports the
                    // failure.
                    var retCode = outputxml.CreateNode("ResultCode", "-1");
                    outputxml.SetNodeValue("response", retCode);

                    var retMsg = outputxml.CreateNode("ErrorMsg", "查询挂号记录失败！");
                    outputxml.SetNodeValue("response", retMsg);

                    var list = outputxml.CreateNode("List");

                    // A single placeholder Item with every field empty keeps the reply's shape,
                    // with one List and one Item, the same as on success.
                    var row = outputxml.CreateNode("Item");

                    //门诊流水号
                    var regFlow = outputxml.CreateNode("RegFlow", "");
                    row.AppendChild(regFlow);

                    //挂号类型ID
                    var regType = outputxml.CreateNode("RegType", "");
                    row.AppendChild(regType);

                    //挂号医生ID
                    var docid = outputxml.CreateNode("DoctorID", "");
                    row.AppendChild(docid);

                    //挂号时段（预约叫号才会有值）
                    var time_frame_no = outputxml.CreateNode("SeeTime", "");
                    row.AppendChild(time_frame_no);

                    //挂号时间
                    var regtime = outputxml.CreateNode("RegTime", "");
                    row.AppendChild(regtime);

                    //挂号序号
                    var seeno = outputxml.CreateNode("SeeNO", "");
                    row.AppendChild(seeno);

                    //病人姓名
                    var patientname = outputxml.CreateNode("PatientName", "");
                    row.AppendChild(patientname);

                    //病人性别ID
                    var patientsex = outputxml.CreateNode("PatientSexID", "");
                    row.AppendChild(patientsex);

                    //病人年龄
                    var age = outputxml.CreateNode("PatientAge", "");
                    row.AppendChild(age);

                    //病人号
                    var patientid = outputxml.CreateNode("PatientID", "");
                    row.AppendChild(patientid);

                    //费别ID
                    var feeType = outputxml.CreateNode("FeeType", "");
                    row.AppendChild(feeType);

                    //收费项目代码（未处理：未知）
                    var feeItem = outputxml.CreateNode("FeeItem", "");
                    row.AppendChild(feeItem);

                    //挂号科室名称
                    var deptname = outputxml.CreateNode("DepartmentName", "");
                    row.AppendChild(deptname);

                    //挂号科室位置（未处理：未知）
                    var deptaddress = outputxml.CreateNode("DepartmentAddress", "");
                    row.AppendChild(deptaddress);

                    //医生姓名
                    var docname = outputxml.CreateNode("DoctorName", "");
                    row.AppendChild(docname);

                    //总金额
                    var paytotal = outputxml.CreateNode("TotalCost", "");
                    row.AppendChild(paytotal);

                    //支付方式名称（记录的操作员）
                    var paytypename = outputxml.CreateNode("PayTypeName", "");
                    row.AppendChild(paytypename);
                    list.AppendChild(row);
                    outputxml.SetNodeValue("response", list);
                }

            }
            catch (Exception ex)
            {
                //输出入量参
                var retCode = outputxml.CreateNode("ResultCode", "-1");
                // Any exception from parsing, querying or building the reply ends up here; the
                // reply gets ResultCode -1 and the exception text in ErrorMsg.
                outputxml.SetNodeValue("response", retCode);

                //输出入量参
                var retMsg = outputxml.CreateNode("ErrorMsg", "系统异常：" + ex.ToString());
                // The full ex.ToString() text, including the stack trace, is placed in ErrorMsg.
                outputxml.SetNodeValue("response", retMsg);

                var list = outputxml.CreateNode("List");

                // As in the no-data branch, one placeholder Item with empty fields is emitted.
                var row = outputxml.CreateNode("Item");

                //门诊流水号
                var regFlow = outputxml.CreateNode("RegFlow", "");
                row.AppendChild(regFlow);

                //挂号类型ID
                var regType = outputxml.CreateNode("RegType", "");
                row.AppendChild(regType);

                //挂号医生ID
                var docid = outputxml.CreateNode("DoctorID", "");
                row.AppendChild(docid);

                //挂号时段（预约叫号才会有值）
                var time_frame_no = outputxml.CreateNode("SeeTime", "");
                row.AppendChild(time_frame_no);

                //挂号时间
                var regtime = outputxml.CreateNode("RegTime", "");
                row.AppendChild(regtime);

                //挂号序号
                var seeno = outputxml.CreateNode("SeeNO", "");
                row.AppendChild(seeno);

                //病人姓名
                var patientname = outputxml.CreateNode("PatientName", "");
                row.AppendChild(patientname);

                //病人性别ID
                var patientsex = outputxml.CreateNode("PatientSexID", "");
                row.AppendChild(patientsex);

                //病人年龄
                var age = outputxml.CreateNode("PatientAge", "");
                row.AppendChild(age);

                //病人号
                var patientid = outputxml.CreateNode("PatientID", "");
                row.AppendChild(patientid);

                //费别ID
                var feeType = outputxml.CreateNode("FeeType", "");
                row.AppendChild(feeType);

                //收费项目代码（未处理：未知）
                var feeItem = outputxml.CreateNode("FeeItem", "");
                row.AppendChild(feeItem);

                //挂号科室名称
                var deptname = outputxml.CreateNode("DepartmentName", "");
                row.AppendChild(deptname);

                //挂号科室位置（未处理：未知）
                var deptaddress = outputxml.CreateNode("DepartmentAddress", "");
                row.AppendChild(deptaddress);

                //医生姓名
                var docname = outputxml.CreateNode("DoctorName", "");
                row.AppendChild(docname);

                //总金额
                var paytotal = outputxml.CreateNode("TotalCost", "");
                row.AppendChild(paytotal);

                //支付方式名称（记录的操作员）
                var paytypename = outputxml.CreateNode("PayTypeName", "");
                row.AppendChild(paytypename);
                list.AppendChild(row);
                outputxml.SetNodeValue("response", list);
            }

            //修改成入参出参作用写入统一txt文件里面
            AddLog.AddTxt("接口名称：QueryRegRecord入参：" + strXML + "出参：" + outputxml.GetXmlString(), "接口出入参", "Log");

            // The reply is serialized again here; it holds the same content that was written to
            // the log just above.
            return outputxml.GetXmlString();
        }
        /// <summary>
        /// 查询预约时间段列表
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "查询预约时间段列表")]
        public string QueryPreRegDoctorList(string strXML)
        {
            //定义XML返回对象   输出出参
            ToXML outputxml = new ToXML();
            // QueryPreRegDoctorList returns one Item per distinct TIME_DESC that V_STAFF_DICT_DR
            // has for the requested date and department. Each Item carries a TimeRange and the
            // limit and remaining counts summed over every schedule row with that label.
            outputxml.CreatXml();
            try
            {
                //从入参表中提取出交易编码
                ToXML paramsxml = new ToXML();
                paramsxml.CreatXml(strXML);

                // Date must be yyyy-mm-dd for the TO_DATE call; DepartmentID is compared with
                // dept_code as text.
                var strTransCode = paramsxml.GetFirstValue("Request/TransCode");//交易编码
                var strDate = paramsxml.GetFirstValue("Request/Date");//预约日期
                var strDepartmentID = paramsxml.GetFirstValue("Request/DepartmentID");//科室ID
                var strUserID = paramsxml.GetFirstValue("Request/UserID");//操作员

                var sql = @"select  * from   V_STAFF_DICT_DR  where clinic_date=to_date('" + EscapeSqlLiteral(strDate) + "','yyyy-mm-dd') and  dept_code='" + EscapeSqlLiteral(strDepartmentID) + "'";
                // This assignment replaces the query built on the line above, so only this grouped
                // query is run. A null REGISTRATION_LIMITS counts as 1000 before summing; for
                // example, two morning rows with limits null and 30 give REGISTRATION_LIMITS 1030
                // for that TIME_DESC.
                sql = @"select time_desc, sum(REGISTRATION_LIMITS) REGISTRATION_LIMITS,sum(CURRENT_NO) CURRENT_NO,sum(APPOINTMENT_LIMITS) APPOINTMENT_LIMITS,sum(REGISTRATION_NUM) REGISTRATION_NUM,sum(APPOINTMENT_NUM) APPOINTMENT_NUM
                      from (select TIME_DESC,
                                   (case
                                     when REGISTRATION_LIMITS is null then
                                      1000
                                     else
                                      REGISTRATION_LIMITS
                                   end) REGISTRATION_LIMITS,CURRENT_NO,APPOINTMENT_LIMITS,REGISTRATION_NUM,APPOINTMENT_NUM
                              from V_STAFF_DICT_DR
                             where clinic_date = to_date('" + EscapeSqlLiteral(strDate) + @"', 'yyyy-mm-dd')
                               and dept_code = '" + EscapeSqlLiteral(strDepartmentID) + @"')
                     group by TIME_DESC";
                var dt = ToOracle.ExecuteSqlToDT(sql);
                // A null result and an empty result both go to the failure branch that sets
                // ResultCode -1.
                if (dt != null && dt.Rows.Count > 0)
                {
                    var retCode = outputxml.CreateNode("ResultCode", "0");
                    outputxml.SetNodeValue("response", retCode);

                    var retMsg = outputxml.CreateNode("ErrorMsg", "成功查询预约时间段列表！");
                    outputxml.SetNodeValue("response", retMsg);

                    var list = outputxml.CreateNode("List");

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var dr = dt.Rows[i];

                        var row = outputxml.CreateNode("Item");
                        //时间范围
                        string time = dr["TIME_DESC"].ToString().Trim();
                        // The trimmed TIME_DESC label picks a fixed clock range, for example "上午"
                        // gives "07:00-12:00" and "下午" gives "14:00-17:00"; "", "空" and "停诊" give
                        // an empty TimeRange, and a label outside these cases adds no TimeRange
                        // element at all.
                        switch (dr["TIME_DESC"].ToString().Trim())
                        {
                            case "":
                            case "空":
                                var timerange = outputxml.CreateNode("TimeRange", "");
                                row.AppendChild(timerange);
                                break;
                            case "昼夜":
                                var datetime = outputxml.CreateNode("TimeRange", "00:00-24:00");
                                row.AppendChild(datetime);
                                break;
                            case "上午":
                                var datetime1 = outputxml.CreateNode("TimeRange", "07:00-12:00");
                                row.AppendChild(datetime1);
                                break;
                            case "白天":
                                var datetime2 = outputxml.CreateNode("TimeRange", "07:00-17:00");
                                row.AppendChild(datetime2);
                                break;
                            case "下午":
                                var datetime3 = outputxml.CreateNode("TimeRange", "14:00-17:00");
                                row.AppendChild(datetime3);
                                break;
                            case "停诊":
                                var datetime5 = outputxml.CreateNode("TimeRange", "");
                                row.AppendChild(datetime5);
                                break;


                        }
                        //提供的挂号限额（ 门诊下午可预约数【限额】+当前预约总数【预约人数】）

                        if (dt != null && dt.Rows.Count > 0)
                        {
                            //可预约数（预约限额）
                            int RegistrationLimits = 0;

                            //当前挂号数（挂号限额）
                            int AppointmentLimits = 0;

                            //已挂号数
                            int RegistrationNum = 0;

                            //已预约数（预约人数）
                            int AppointmentNum = 0;

                            //已挂号总数
                            int CurrentNo = 0;

                            // A value that is not a plain integer, such as an empty string from a
                            // null or a decimal like "12.5", makes TryParse fail and leaves the
                            // counter at 0.
                            int.TryParse(dr["REGISTRATION_LIMITS"].ToString(), out RegistrationLimits);
                            int.TryParse(dr["APPOINTMENT_LIMITS"].ToString(), out AppointmentLimits);
                            int.TryParse(dr["REGISTRATION_NUM"].ToString(), out RegistrationNum);
                            int.TryParse(dr["APPOINTMENT_NUM"].ToString(), out AppointmentNum);
                            int.TryParse(dr["CURRENT_NO"].ToString(), out CurrentNo);

                            // The offered limit is registration limit plus appointment limit; for
                            // example, 20 and 10 give RegLimits "30".
                            if (RegistrationLimits + AppointmentLimits > 0)
                            {
                                var reglmts = outputxml.CreateNode("RegLimits", (RegistrationLimits + AppointmentLimits).ToString());
                                row.AppendChild(reglmts);

                                // If CurrentNo is already above the combined limit, RemainNum is
                                // written as "0" instead of a negative number.
                                if (RegistrationLimits + AppointmentLimits - CurrentNo >= 0)
                                {
                                    var remainnum = outputxml.CreateNode("RemainNum", (RegistrationLimits + AppointmentLimits - CurrentNo+1).ToString());
                                    row.AppendChild(remainnum);
                                }
                                else
                                {
                                    var remainnum = outputxml.CreateNode("RemainNum", "0");
                                    row.AppendChild(remainnum);
                                }
                            }
                            else
                            {
                                // When both limits sum to zero or less, RegLimits is left empty
                                // and RemainNum is set to "999999".
                                var reglmts = outputxml.CreateNode("RegLimits", "");
                                row.AppendChild(reglmts);

                                var remainnum = outputxml.CreateNode("RemainNum", "999999");
                                row.AppendChild(remainnum);
                              
                            }
                        }
                        else
                        {
                            var reglmts = outputxml.CreateNode("RegLimits", "");
                            row.AppendChild(reglmts);

                            var remainnum = outputxml.CreateNode("RemainNum", "");
                            row.AppendChild(remainnum);
                        }

                        // Each Item is appended only after its TimeRange (when the label is
                        // known), RegLimits and RemainNum are added.
                        list.AppendChild(row);
                    }

                    // List is attached under "response" after ResultCode and ErrorMsg, so it is
                    // the last child.
                    outputxml.SetNodeValue("response", list);
                }
                else
                {
                    // ResultCode -1 is shared by the null and empty cases and by the catch block,
                    // so ErrorMsg is what tells them apart.
                    var retCode = outputxml.CreateNode("ResultCode", "-1");
                    outputxml.SetNodeValue("response", retCode);

                    var retMsg = outputxml.CreateNode("ErrorMsg", "查询预约时间段列表失败！");
                    outputxml.SetNodeValue("response", retMsg);

                    var list = outputxml.CreateNode("List");

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var dr = dt.Rows[0];

                        var row = outputxml.CreateNode("Item");

                        //时间范围
                        var timerange = outputxml.CreateNode("TimeRange", "");
                        row.AppendChild(timerange);

                        //提供的挂号限额（ 门诊下午可预约数【限额】+当前预约总数【预约人数】）
                        var reglmts = outputxml.CreateNode("RegLimits", "");
                        row.AppendChild(reglmts);

                        //提供的挂号限额（当前预约总数【预约人数】）
                        var remainnum = outputxml.CreateNode("RemainNum", "");
                        row.AppendChild(remainnum);
                        list.AppendChild(row);
                    }

                    outputxml.SetNodeValue("response", list);
                }

            }
            catch (Exception ex)
            {
                //输出入量参
                var retCode = outputxml.CreateNode("ResultCode", "-1");
                // Any exception in parsing, querying or building the reply ends up here; the reply
                // gets ResultCode -1 and the full exception text in ErrorMsg.
                outputxml.SetNodeValue("response", retCode);

                //输出入量参
                var retMsg = outputxml.CreateNode("ErrorMsg", "系统异常：" + ex.ToString());
                outputxml.SetNodeValue("response", retMsg);

                var list = outputxml.CreateNode("List");

                {
                    // One placeholder Item with empty TimeRange, RegLimits and RemainNum keeps the
                    // same List and Item shape as on success.
                    var row = outputxml.CreateNode("Item");

                    //时间范围
                    var timerange = outputxml.CreateNode("TimeRange", "");
                    row.AppendChild(timerange);

                    //提供的挂号限额（ 门诊下午可预约数【限额】+当前预约总数【预约人数】）
                    var reglmts = outputxml.CreateNode("RegLimits", "");
                    row.AppendChild(reglmts);

                    //提供的挂号限额（当前预约总数【预约人数】）
                    var remainnum = outputxml.CreateNode("RemainNum", "");
                    row.AppendChild(remainnum);
                    list.AppendChild(row);
                }

                outputxml.SetNodeValue("response", list);
            }

            //修改成入参出参作用写入统一txt文件里面
            AddLog.AddTxt("接口名称：QueryPreRegDoctorList入参：" + strXML + "出参：" + outputxml.GetXmlString(), "接口出入参", "Log");

            // The returned string is serialized again after logging, and on success, no-data and
            // exception paths it is the same content that was logged.
            return outputxml.GetXmlString();
        }

        
    }
}
