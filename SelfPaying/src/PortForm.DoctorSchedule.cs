/*
 * Two web methods for a self-service client read doctor clinic schedules from Oracle and answer in
 * the same XML envelope. Each method runs the incoming string through AESHelper.AesJieMi with
 * strKey and parses it with ToXML. It then checks requestid and password against strID and
 * strPassWord, queries the V_STAFF_DICT_DR view, and builds a response of returnresult plus data
 * rows. The reply is passed through AesJiaMi with the same key. GetDoctorSchedule joins
 * clinic_date, time_desc and CLINIC_LABEL with underscores to form each scheduleid, and
 * GetScheduleFlag splits that id on '_' to look up one schedule; both write the shared strRetXml
 * member before returning it.
 */
using SystemModel.DisposeModel;
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

using SystemModel;
using System.Xml;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using SelfPaying;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        /// 返回医生排班
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "获取一个医生的排班列表")]
        public string GetDoctorSchedule(string strXML)
        {
            // Any exception from the decode, XML parsing or either query falls to the catch block,
            // so the caller always gets an encoded envelope back, never a SOAP fault.
            try
            {
                strXML = SystemModel.DisposeModel.AESHelper.AesJieMi(strXML, strKey);
                ToXML txmlin = new ToXML();
                txmlin.CreatXml(strXML);

                // These XPaths define the request layout: the invoker block carries the
                // credentials and requestdata carries doctorno.
                string strAcceptID = txmlin.GetFirstValue("request/invoker/requestid");
                string strAcceptPassword = txmlin.GetFirstValue("request/invoker/password");
                string strDoctNo = txmlin.GetFirstValue("request/requestdata/doctorno");

                //检验访问用户及密钥，如果不相同返回访问错误
                if (!strAcceptID.Equals(strID) || !strAcceptPassword.Equals(strPassWord))
                {
                    // A credential mismatch returns returncode 0 with no data element and runs no
                    // query.
                    ToXML txml = new ToXML();
                    txml.CreatXml();
                    XmlElement returnresult, returncode, errormsg;
                    returnresult = txml.CreateNode("returnresult", null);
                    returncode = txml.CreateNode(@"returncode", "0");
                    returnresult.AppendChild(returncode);
                    errormsg = txml.CreateNode(@"errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    txml.SetNodeValue("response", returnresult);
                    strRetXml = txml.GetXmlString();

                    return SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);
                }

                DateTime dtNow = System.DateTime.Now;
                // The window runs from today to fourteen days ahead, and both ends are inclusive.
                // Because only the yyyy/MM/dd part is kept, a call made on day D returns rows
                // dated D through D+14, which is fifteen calendar days.
                DateTime dtEnd = dtNow.AddDays(14);
                // A null doctorno becomes an empty string, and single quotes are doubled so the
                // value stays inside the SQL string literal. The rows come back ordered by
                // CLINIC_DATE, so the data rows are in date order.
                string strDoctorSql = @"select * from (SELECT V_STAFF_DICT_DR.*,rownum rn FROM V_STAFF_DICT_DR) where USER_NAME='" + (strDoctNo ?? "").Replace("'", "''") + @"' 
                    and CLINIC_DATE>=TO_DATE('" + dtNow.ToString("yyyy/MM/dd") + @"','YYYY/MM/DD') and CLINIC_DATE<=TO_DATE('" + dtEnd.ToString("yyyy/MM/dd") + @"','YYYY/MM/DD')
                     order by CLINIC_DATE";


                DataTable dt = ToOracle.ExecuteSqlToDT(strDoctorSql);
                // A null table or zero rows takes the else branch below, which reports returncode
                // 0 with a single placeholder row.
                if (dt != null && dt.Rows.Count > 0)
                {
                    ToXML txml = new ToXML();
                    txml.CreatXml();
                    XmlElement returnresult, returncode, errormsg;
                    returnresult = txml.CreateNode("returnresult", null);
                    returncode = txml.CreateNode(@"returncode", "1");
                    returnresult.AppendChild(returncode);
                    errormsg = txml.CreateNode(@"errormsg", "成功");
                    returnresult.AppendChild(errormsg);
                    txml.SetNodeValue("response", returnresult);

                    // One data_row is built per schedule row. Its fields are appended in a fixed
                    // order: scheduleid, outpdate, timeinterval, outptypename, clinicfee,
                    // registrationfee, reserveflag.
                    XmlElement data = txml.CreateNode(@"data", null);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        //系列结果
                        XmlElement data_row = txml.CreateNode("data_row", null);
                        // The scheduleid is the same composite key that GetScheduleFlag splits on
                        // '_'. Its three parts must keep this order: date, time_desc, then
                        // CLINIC_LABEL.
                        XmlElement scheduleid = txml.CreateNode(@"scheduleid", dr["clinic_date"].ToString() + "_" + dr["time_desc"].ToString() + "_" + dr["CLINIC_LABEL"].ToString());
                        data_row.AppendChild(scheduleid);
                        XmlElement outpdate = txml.CreateNode(@"outpdate", dr["clinic_date"].ToString());
                        data_row.AppendChild(outpdate);
                        XmlElement timeinterval = txml.CreateNode(@"timeinterval", dr["time_desc"].ToString());
                        data_row.AppendChild(timeinterval);
                        XmlElement outptypename = txml.CreateNode(@"outptypename", dr["DEPT_NAME"].ToString());
                        data_row.AppendChild(outptypename);

                        //费用查询
                        string strClinicSql = " SELECT  * FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B\r\n                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + dr["clinic_type"].ToString().Replace("'", "''") + "' and stop_date is null";
                        DataTable dtClinic = ToOracle.ExecuteSqlToDT(strClinicSql);
                        if (dtClinic != null && dtClinic.Rows.Count > 0)
                        {
                            // DataTable.Select filters the fee rows in memory by charge_item. When
                            // several rows match, only the first row's price is used.
                            DataRow[] drClic = dtClinic.Select(" charge_item='诊疗费'");
                            if (drClic != null && drClic.Length > 0)
                            {
                                XmlElement clinicfee = txml.CreateNode(@"clinicfee", drClic[0]["price"].ToString());
                                data_row.AppendChild(clinicfee);
                            }
                            else
                            {
                                // An empty element is still written when no fee row matches, so
                                // every data_row carries the same set of child elements whatever
                                // the fee data holds.
                                XmlElement clinicfee = txml.CreateNode(@"clinicfee", "");
                                data_row.AppendChild(clinicfee);
                            }

                            DataRow[] drRegc = dtClinic.Select(" charge_item='挂号费'");
                            if (drRegc != null && drRegc.Length > 0)
                            {
                                XmlElement registrationfee = txml.CreateNode(@"registrationfee", drRegc[0]["price"].ToString());
                                data_row.AppendChild(registrationfee);
                            }
                            else
                            {
                                XmlElement registrationfee = txml.CreateNode(@"registrationfee", "");
                                data_row.AppendChild(registrationfee);
                            }
                        }
                        else
                        {
                            // When the fee query returns nothing, both fee elements are written
                            // empty, which keeps the row shape the same as in the branches above.
                            XmlElement clinicfee = txml.CreateNode(@"clinicfee", "");
                            data_row.AppendChild(clinicfee);
                            XmlElement registrationfee = txml.CreateNode(@"registrationfee", "");
                            data_row.AppendChild(registrationfee);
                        }

                        // On this path reserveflag is the constant "1" for every row; no
                        // availability check is made here.
                        XmlElement reserveflag = txml.CreateNode(@"reserveflag", "1");
                        data_row.AppendChild(reserveflag);
                        data.AppendChild(data_row);
                    }

                    // The data element is handed to response only after every row has been
                    // appended.
                    txml.SetNodeValue("response", data);
                    strRetXml = txml.GetXmlString();
                }
                else
                {
                    ToXML txml = new ToXML();
                    txml.CreatXml();
                    XmlElement returnresult, returncode, errormsg;
                    returnresult = txml.CreateNode("returnresult", null);
                    returncode = txml.CreateNode(@"returncode", "0");
                    returnresult.AppendChild(returncode);
                    errormsg = txml.CreateNode(@"errormsg", "失败。未查找到有效数据！");
                    returnresult.AppendChild(errormsg);
                    txml.SetNodeValue("response", returnresult);

                    XmlElement data = txml.CreateNode(@"data", null);
                    // The loop runs exactly once. It emits one data_row whose fields are all
                    // empty, so callers see the same structure as a successful reply.
                    for (int i = 0; i < 1; i++)
                    {
                        //系列结果
                        XmlElement data_row = txml.CreateNode("data_row", null);
                        XmlElement scheduleid = txml.CreateNode(@"scheduleid", "");
                        data_row.AppendChild(scheduleid);
                        XmlElement outpdate = txml.CreateNode(@"outpdate", "");
                        data_row.AppendChild(outpdate);
                        XmlElement timeinterval = txml.CreateNode(@"timeinterval", "");
                        data_row.AppendChild(timeinterval);
                        XmlElement outptypename = txml.CreateNode(@"outptypename", "");
                        data_row.AppendChild(outptypename);

                        XmlElement clinicfee = txml.CreateNode(@"clinicfee", "");
                        data_row.AppendChild(clinicfee);
                        XmlElement registrationfee = txml.CreateNode(@"registrationfee", "");
                        data_row.AppendChild(registrationfee);
                        XmlElement reserveflag = txml.CreateNode(@"reserveflag", "");
                        data_row.AppendChild(reserveflag);

                        data.AppendChild(data_row);
                    }

                    txml.SetNodeValue("response", data);
                    strRetXml = txml.GetXmlString();
                }

                // Every branch inside the try assigns strRetXml before reaching this point, so the
                // value returned always belongs to the current call.
                return SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);


            }
            catch (Exception e)
            {
                ToXML txml = new ToXML();
                txml.CreatXml();
                XmlElement returnresult, returncode, errormsg;
                returnresult = txml.CreateNode("returnresult", null);
                returncode = txml.CreateNode(@"returncode", "0");
                returnresult.AppendChild(returncode);
                // On failure, errormsg carries the full exception text, including its stack trace,
                // with returncode 0.
                errormsg = txml.CreateNode(@"errormsg", e.ToString());
                returnresult.AppendChild(errormsg);
                txml.SetNodeValue("response", returnresult);
                strRetXml = txml.GetXmlString();

                return SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);
            }
        }

        /// <summary>
        /// 获取指定排班的可约状态
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "获取指定排班的可约状态")]
        public string GetScheduleFlag(string strXML)
        {
            // As in GetDoctorSchedule, any exception from decoding, parsing or the query is turned
            // into a returncode 0 envelope by the catch block.
            try
            {
                 strXML = SystemModel.DisposeModel.AESHelper.AesJieMi(strXML, strKey);
                ToXML txmlin = new ToXML();
                txmlin.CreatXml(strXML);

                string strAcceptID = txmlin.GetFirstValue("request/invoker/requestid");
                string strAcceptPassword = txmlin.GetFirstValue("request/invoker/password");
                // The scheduleid is expected to have the date_timedesc_label form that
                // GetDoctorSchedule produces.
                string scheduleid = txmlin.GetFirstValue("request/requestdata/scheduleid");

                //检验访问用户及密钥，如果不相同返回访问错误
                if (!strAcceptID.Equals(strID) || !strAcceptPassword.Equals(strPassWord))
                {
                    ToXML txml = new ToXML();
                    txml.CreatXml();
                    XmlElement returnresult, returncode, errormsg;
                    returnresult = txml.CreateNode("returnresult", null);
                    returncode = txml.CreateNode(@"returncode", "0");
                    returnresult.AppendChild(returncode);
                    errormsg = txml.CreateNode(@"errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    txml.SetNodeValue("response", returnresult);
                    strRetXml = txml.GetXmlString();

                    return SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);
                }

                // An id with fewer than three parts is replaced by three empty strings, so the
                // indexing below never goes past the end of the array. Any parts beyond the third
                // are ignored.
                string[] scheduleParts = scheduleid.Split('_');
                if (scheduleParts.Length < 3) scheduleParts = new string[] { "", "", "" };

                // The date part is parsed with the 'yyyy-mm-dd hh24:mi:ss' mask, so a date string
                // in another format fails TO_DATE in Oracle and ends in the catch block. The query
                // also leaves out rows whose TIME_DESC is '停诊'.
                string strScheduleSql = @"select * from (SELECT V_STAFF_DICT_DR.*,rownum rn FROM V_STAFF_DICT_DR) 
            where CLINIC_DATE=TO_DATE('" + scheduleParts[0].Replace("'", "''") + "','yyyy-mm-dd hh24:mi:ss') AND TIME_DESC='" + scheduleParts[1].Replace("'", "''") + @"' AND CLINIC_LABEL='" + scheduleParts[2].Replace("'", "''") + "' and TIME_DESC<>'停诊'";


                DataTable dt = ToOracle.ExecuteSqlToDT(strScheduleSql);
                AddLog.AddTxt(strScheduleSql.ToString(), "获取指定排班的可约状态" + dt.Rows.Count, "指定排班的可约状态");
                // Every matching row gets its own data_row carrying a single scheduleflag.
                if (dt != null && dt.Rows.Count > 0)
                {
                    ToXML txml = new ToXML();
                    txml.CreatXml();
                    XmlElement returnresult, returncode, errormsg;
                    returnresult = txml.CreateNode("returnresult", null);
                    returncode = txml.CreateNode(@"returncode", "1");
                    returnresult.AppendChild(returncode);
                    errormsg = txml.CreateNode(@"errormsg", "成功");
                    returnresult.AppendChild(errormsg);
                    txml.SetNodeValue("response", returnresult);

                    XmlElement data = txml.CreateNode(@"data", null);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        //系列结果
                        XmlElement data_row = txml.CreateNode("data_row", null);

                        int dayRegpool = 0;
                        int dayApppool = 0;
                        int regNum = 0;
                        int appNum = 0;
                        int regNow=0;
                        // jugNoData is true when either limit column is empty. In that case flag 2
                        // is never chosen, even though TryParse leaves the missing limit at 0.
                        bool jugNoData= dt.Rows[i]["REGISTRATION_LIMITS"].ToString() == "" || dt.Rows[i]["APPOINTMENT_LIMITS"].ToString() == "";
                        // TryParse falls back to 0 for any non-numeric value, so a malformed count
                        // counts as zero rather than throwing.
                        int.TryParse(dt.Rows[i]["REGISTRATION_LIMITS"].ToString(),out dayRegpool);
                        int.TryParse(dt.Rows[i]["APPOINTMENT_LIMITS"].ToString(), out dayApppool);
                        int.TryParse(dt.Rows[i]["REGISTRATION_NUM"].ToString(), out regNum);
                        int.TryParse(dt.Rows[i]["APPOINTMENT_NUM"].ToString(), out appNum);
                        int.TryParse(dt.Rows[i]["CURRENT_NO"].ToString(), out regNow);
                        // Flag 2 is set when the two limits together are smaller than CURRENT_NO.
                        // For example, with registration limit 20, appointment limit 10 and
                        // CURRENT_NO 35, the result is 20 + 10 - 35 = -5, so flag 2 is returned.
                        // With CURRENT_NO 30 the result is 0, which is not below zero, so the row
                        // falls through to flag 1.
                        if ((dayRegpool + dayApppool - regNow)<0 &&!jugNoData)
                        {
                            XmlElement scheduleflag = txml.CreateNode(@"scheduleflag", "2");
                            data_row.AppendChild(scheduleflag);
                        }
                        else
                        {
                            // Rows that pass the capacity test get flag 3 when TIME_DESC is '停诊',
                            // and flag 1 otherwise.
                            if (dr["TIME_DESC"].ToString().Equals("停诊"))
                            {
                                XmlElement scheduleflag = txml.CreateNode(@"scheduleflag", "3");
                                data_row.AppendChild(scheduleflag);
                            }
                            else
                            {
                                XmlElement scheduleflag = txml.CreateNode(@"scheduleflag", "1");
                                data_row.AppendChild(scheduleflag);
                            }
                        }



                        data.AppendChild(data_row);
                    }

                    txml.SetNodeValue("response", data);
                    strRetXml = txml.GetXmlString();
                }
                else
                {
                    // Unlike GetDoctorSchedule, a missing schedule here still returns returncode
                    // 1. The message explains the miss, and a single row carries scheduleflag 3.
                    ToXML txml = new ToXML();
                    txml.CreatXml();
                    XmlElement returnresult, returncode, errormsg;
                    returnresult = txml.CreateNode("returnresult", null);
                    returncode = txml.CreateNode(@"returncode", "1");
                    returnresult.AppendChild(returncode);
                    errormsg = txml.CreateNode(@"errormsg", "成功。排版ID参数有误或没有该排班信息！");
                    returnresult.AppendChild(errormsg);
                    txml.SetNodeValue("response", returnresult);

                    XmlElement data = txml.CreateNode(@"data", null);
                    for (int i = 0; i < 1; i++)
                    {

                        XmlElement data_row = txml.CreateNode("data_row", null);
                        XmlElement scheduleflag = txml.CreateNode(@"scheduleflag", "3");
                        data_row.AppendChild(scheduleflag);

                        data.AppendChild(data_row);
                    }

                    txml.SetNodeValue("response", data);
                    strRetXml = txml.GetXmlString();
                }

                return SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);


            }
            catch (Exception e)
            {
                // The failure envelope has the same shape as in GetDoctorSchedule: returncode 0
                // with the exception text, and no data element.
                ToXML txml = new ToXML();
                txml.CreatXml();
                XmlElement returnresult, returncode, errormsg;
                returnresult = txml.CreateNode("returnresult", null);
                returncode = txml.CreateNode(@"returncode", "0");
                returnresult.AppendChild(returncode);
                errormsg = txml.CreateNode(@"errormsg", e.ToString());
                returnresult.AppendChild(errormsg);
                txml.SetNodeValue("response", returnresult);
                strRetXml = txml.GetXmlString();
                return SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);
            }
        }
    }
}
