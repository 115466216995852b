/*
 * Serves two outpatient scheduling web methods. Each takes an encrypted XML request string and
 * returns an encrypted XML reply. Each method runs the input through AESHelper.AesJieMi with
 * strKey, reads fields by path with ToXML, and checks the caller's requestid and password against
 * strID and strPassWord before querying the V_STAFF_DICT_DR view through ToOracle. GetScheduleList
 * returns a filtered, paged list of schedule rows with fees and a reservation flag, and each row
 * carries a scheduleid that GetSchedulePartTime later splits back into a date and a label to find
 * the slot again. Both write the reply text into the class member strRetXml before encrypting it
 * with AesJiaMi, and each failure path, including caught exceptions, answers with a returncode of
 * 0.
 */
using System;
using System.Data;
using System.Web.Services;
using System.Xml;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        #region 6.门诊预约
        /// <summary>
        /// Builds one page of schedule slots between outpdate_start and outpdate_end, optionally
        /// narrowed by time interval, department code and doctor number, and reports paging totals
        /// alongside the rows. The page query and a separate unpaged count query apply the same
        /// filters, so rowcountall and pagecountall describe the whole match set while data holds
        /// only the requested page.
        /// </summary>
        [WebMethod(Description = "获取具体日期门诊安排的号源情况")]
        public string GetScheduleList(string strXML)
        {
            string jiaXml;
            try
            {
                // The request is decrypted before ToXML parses it, and any exception raised while
                // decrypting or parsing is answered by the catch block with the exception text.
                strXML = AESHelper.AesJieMi(strXML, strKey);
                ToXML xmlDoc = new ToXML();
                xmlDoc.CreatXml(strXML);
                var strUserID = xmlDoc.GetFirstValue(@"request/invoker/requestid");
                var strPassword = xmlDoc.GetFirstValue(@"request/invoker/password");
                var strCurrentPageNum = xmlDoc.GetFirstValue(@"request/pageactionin/currentpagenum");
                var strRowsPerPage = xmlDoc.GetFirstValue(@"request/pageactionin/rowsperpage");
                var strPageAction = xmlDoc.GetFirstValue(@"request/pageactionin/pageaction");
                var strToPageNum = xmlDoc.GetFirstValue(@"request/pageactionin/topagenum");
                var strOutPDateS = xmlDoc.GetFirstValue(@"request/retrieveargs/outpdate_start");
                var strOutPDateE = xmlDoc.GetFirstValue(@"request/retrieveargs/outpdate_end");
                var strTimeinterval = xmlDoc.GetFirstValue(@"request/retrieveargs/timeinterval");
                var strDeptcode = xmlDoc.GetFirstValue(@"request/retrieveargs/deptcode");
                var strDoctorno = xmlDoc.GetFirstValue(@"request/retrieveargs/doctorno");
                var strSpecialty = xmlDoc.GetFirstValue(@"request/retrieveargs/specialty");
                // Credentials are compared exactly and case-sensitively with String.Equals, and a
                // mismatch returns an encrypted returncode 0 reply at once, before any database
                // work.
                if (!strUserID.Equals(strID) || !strPassword.Equals(strPassWord))
                {
                    ToXML xmlDocM = new ToXML();
                    xmlDocM.CreatXml();
                    XmlElement returnresult = xmlDocM.CreateNode("returnresult", null);
                    XmlElement returncode = xmlDocM.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlDocM.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    xmlDocM.SetNodeValue("response", returnresult);
                    strRetXml = xmlDocM.GetXmlString();
                    jiaXml = AESHelper.AesJiaMi(strRetXml, strKey);
                    return jiaXml;
                }
                // currentpagenum and rowsperpage are required: int.Parse throws on an empty or
                // non-numeric value, which lands in the catch block.
                var pageindex = int.Parse(strCurrentPageNum);
                var pagesize = int.Parse(strRowsPerPage);
                // A missing start or end date falls back to the current day, so a request with
                // neither date limits the range to today's date; DateTime.Parse on a malformed
                // date throws into the catch block.
                var start = DateTime.Now; var end = DateTime.Now;
                if (!string.IsNullOrEmpty(strOutPDateS))
                {
                    start = DateTime.Parse(strOutPDateS);
                }
                if (!string.IsNullOrEmpty(strOutPDateE))
                {
                    end = DateTime.Parse(strOutPDateE);
                }
                // Each optional filter is appended as " and column='value'" with every single
                // quote doubled, so a value such as O'Brien becomes 'O''Brien' and stays inside
                // one SQL string literal.
                var strWhere = "";
                if (!string.IsNullOrEmpty(strTimeinterval))
                {
                    strWhere = strWhere + " and time_desc='" + strTimeinterval.Replace("'", "''") + "'";
                }
                if (!string.IsNullOrEmpty(strDeptcode))
                {
                    strWhere = strWhere + " and DEPT_CODE='" + strDeptcode.Replace("'", "''") + "'";
                }
                if (!string.IsNullOrEmpty(strDoctorno))
                {
                    strWhere = strWhere + " and USER_NAME='" + strDoctorno.Replace("'", "''") + "'";
                }
                // rownum is numbered inside the subquery and filtered outside it, because an
                // Oracle test of rownum greater than n at the same level matches nothing. For
                // pageindex 3 and pagesize 10 the outer test is rn>20 and rn<=30, which gives rows
                // 21 to 30. A pagesize of 0 yields rn>0 and rn<=0, an empty page, which sends the
                // request to the no-data branch.
                var strSql = "select * from (SELECT V_STAFF_DICT_DR.*,rownum rn FROM V_STAFF_DICT_DR where CLINIC_DATE>=TO_DATE('" + start.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') and  CLINIC_DATE<=TO_DATE('" + end.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') " + strWhere + ")  where rn>" + ((pageindex - 1) * pagesize) + " and rn<=" + (pageindex * pagesize) + "  ";
                DataTable DT = ToOracle.ExecuteSqlToDT(strSql);

                // This count query numbers every view row first and applies the date and optional
                // filters outside the subquery, so only its row count feeds rowcountall. The same
                // three optional filters are repeated below with the same quote doubling.
                var strALLSQL = @"select * from (SELECT V_STAFF_DICT_DR.*,rownum rn FROM V_STAFF_DICT_DR) 
                where  CLINIC_DATE>=TO_DATE('" + start.ToString("yyyy/MM/dd") + "','YYYY/MM/DD') and CLINIC_DATE<=TO_DATE('" + end.ToString("yyyy/MM/dd") + "','YYYY/MM/DD')";
                if (!string.IsNullOrEmpty(strTimeinterval))
                {
                    strALLSQL = strALLSQL + " and time_desc='" + strTimeinterval.Replace("'", "''") + "'";
                }
                if (!string.IsNullOrEmpty(strDeptcode))
                {
                    strALLSQL = strALLSQL + " and DEPT_CODE='" + strDeptcode.Replace("'", "''") + "'";
                }
                if (!string.IsNullOrEmpty(strDoctorno))
                {
                    strALLSQL = strALLSQL + " and USER_NAME='" + strDoctorno.Replace("'", "''") + "'";
                }
                // All matching rows are fetched only to be counted. The success branch is chosen
                // by whether the current page has rows, so a page number past the end gets the
                // no-data reply even when earlier pages exist.
                DataTable DTCOUNT = ToOracle.ExecuteSqlToDT(strALLSQL);
                if (DT != null && DT.Rows.Count > 0)
                {
                    // The reply is built in a fresh ToXML document, and returnresult,
                    // pageactionout and data are each passed to SetNodeValue against response in
                    // that order.
                    ToXML xmlDoc2 = new ToXML();
                    xmlDoc2.CreatXml();
                    XmlElement returnResult = xmlDoc2.CreateNode("returnresult", null);
                    XmlElement returncode = xmlDoc2.CreateNode("returncode", "1");
                    returnResult.AppendChild(returncode);
                    XmlElement errormsg = xmlDoc2.CreateNode("errormsg", "成功");
                    returnResult.AppendChild(errormsg);
                    xmlDoc2.SetNodeValue("response", returnResult);
                    XmlElement pageactionout = xmlDoc2.CreateNode("pageactionout", null);
                    XmlElement currentpagenum = xmlDoc2.CreateNode("currentpagenum", strCurrentPageNum);
                    pageactionout.AppendChild(currentpagenum);
                    // rowcountall is the count query's row total, while currentpagecount below is
                    // the number of rows on this page only.
                    XmlElement rowcountall = xmlDoc2.CreateNode("rowcountall", DTCOUNT.Rows.Count.ToString());
                    pageactionout.AppendChild(rowcountall);
                    // pagecountall is the ceiling of total rows over rows per page. With 25 rows
                    // at 10 per page, 25 % 10 = 5, so the value is 25 / 10 + 1 = 3 pages; 20 rows
                    // give remainder 0 and 20 / 10 = 2. rowsperpage is never 0 here, because a
                    // zero page size never reaches this branch.
                    if (DTCOUNT.Rows.Count % int.Parse(strRowsPerPage) > 0)
                    {
                        XmlElement pagecountall = xmlDoc2.CreateNode("pagecountall", ((DTCOUNT.Rows.Count / int.Parse(strRowsPerPage)) + 1).ToString());
                        pageactionout.AppendChild(pagecountall);
                    }
                    else
                    {
                        XmlElement pagecountall = xmlDoc2.CreateNode("pagecountall", (DTCOUNT.Rows.Count / int.Parse(strRowsPerPage)).ToString());
                        pageactionout.AppendChild(pagecountall);
                    }
                    XmlElement currentpagecount = xmlDoc2.CreateNode("currentpagecount", DT.Rows.Count.ToString());
                    pageactionout.AppendChild(currentpagecount);
                    xmlDoc2.SetNodeValue("response", pageactionout);
                    XmlElement root = xmlDoc2.CreateNode("data", null);
                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        DataRow dr = DT.Rows[i];
                        //行节点 
                        XmlElement row = xmlDoc2.CreateNode("data_row", null);
                        // scheduleid joins CLINIC_DATE, TIME_DESC and CLINIC_LABEL with
                        // underscores in that order. GetSchedulePartTime splits it on '_' and uses
                        // the first and third pieces, so this layout must stay in step with that
                        // method.
                        XmlElement scheduleid = xmlDoc2.CreateNode("scheduleid", dr["CLINIC_DATE"].ToString() + "_" + dr["TIME_DESC"].ToString() + "_" + dr["CLINIC_LABEL"].ToString());
                        row.AppendChild(scheduleid);
                        XmlElement outpdate = xmlDoc2.CreateNode("outpdate", dr["CLINIC_DATE"].ToString());
                        row.AppendChild(outpdate);
                        XmlElement timeinterval = xmlDoc2.CreateNode("timeinterval", dr["TIME_DESC"].ToString());
                        row.AppendChild(timeinterval);
                        XmlElement deptcode = xmlDoc2.CreateNode("deptcode", dr["DEPT_CODE"].ToString());
                        row.AppendChild(deptcode);
                        XmlElement deptname = xmlDoc2.CreateNode("deptname", dr["DEPT_NAME"].ToString());
                        row.AppendChild(deptname);
                        XmlElement doctorno = xmlDoc2.CreateNode("doctorno", dr["USER_NAME"].ToString());
                        row.AppendChild(doctorno);
                        XmlElement doctorname = xmlDoc2.CreateNode("doctorname", dr["NAME"].ToString());
                        row.AppendChild(doctorname);
                        XmlElement doctortitle = xmlDoc2.CreateNode("doctortitle", dr["TITLE"].ToString());
                        row.AppendChild(doctortitle);
                        XmlElement outptypename = xmlDoc2.CreateNode("outptypename", dr["DEPT_NAME"].ToString());
                        row.AppendChild(outptypename);
                        // For each schedule row a separate query loads the charge settings of the
                        // row's clinic_type with stop_date null, joined to their price list
                        // entries. The clinic_type value is quote-doubled like the filters above.
                        var sqlClinicType = @" SELECT  a.charge_item,B.* FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + dr["clinic_type"].ToString().Replace("'", "''") + @"' and stop_date is null";

                        DataTable clinictypeDT = ToOracle.ExecuteSqlToDT(sqlClinicType);
                        if (clinictypeDT != null && clinictypeDT.Rows.Count > 0)
                        {
                            // DataTable.Select filters the loaded settings by charge_item. The
                            // first match's price becomes clinicfee, and with no match the fee is
                            // written as "0".
                            var drs = clinictypeDT.Select(" charge_item='诊疗费'");
                            if (drs != null && drs.Length > 0)
                            {
                                XmlElement clinicfee = xmlDoc2.CreateNode("clinicfee", drs[0]["price"].ToString());
                                row.AppendChild(clinicfee);
                            }
                            else
                            {
                                XmlElement clinicfee = xmlDoc2.CreateNode("clinicfee", "0");
                                row.AppendChild(clinicfee);
                            }
                            //挂号费
                            var drs2 = clinictypeDT.Select(" charge_item='挂号费'");
                            // registrationfee is looked up the same way from its own charge item.
                            // When the clinic type has no active settings at all, both fees
                            // default to "0" in the else branch.
                            if (drs2 != null && drs2.Length > 0)
                            {
                                XmlElement registrationfee2 = xmlDoc2.CreateNode("registrationfee", drs2[0]["price"].ToString());
                                row.AppendChild(registrationfee2);
                            }
                            else
                            {
                                XmlElement registrationfee = xmlDoc2.CreateNode("registrationfee", "0");
                                row.AppendChild(registrationfee);
                            }
                        }
                        else
                        {
                            XmlElement clinicfee = xmlDoc2.CreateNode("clinicfee", "0");
                            row.AppendChild(clinicfee);
                            XmlElement registrationfee = xmlDoc2.CreateNode("registrationfee", "0");
                            row.AppendChild(registrationfee);
                        }
                        // reserveflag is chosen by clinic_label. An empty label gives "6" and the
                        // stop-clinic label gives an empty flag. Any other label is checked
                        // against the capacity numbers below to give "2" or "1".
                        if (!string.IsNullOrEmpty(dr["clinic_label"].ToString()))
                        {
                            if (dr["clinic_label"].ToString().Equals("停诊"))
                            {
                                XmlElement reserveflag = xmlDoc2.CreateNode("reserveflag", "");
                                row.AppendChild(reserveflag);
                            }
                            else
                            {
                                int intmaxREGISTRATION_LIMITS = 0, intNUM = 0, intmaxNUM = 0, intmaxAPPOINTMENT_LIMITS = 0, intAPPOINTMENT_NUM = 0;
                                var flag = true;
                                // flag stays true only when both REGISTRATION_LIMITS and
                                // APPOINTMENT_LIMITS are filled in, so a slot with either limit
                                // blank is never marked "2". Blank or non-numeric values leave the
                                // TryParse results at 0.
                                if (DT.Rows[i]["REGISTRATION_LIMITS"].ToString() == "" || DT.Rows[i]["APPOINTMENT_LIMITS"].ToString() == "")
                                {
                                    flag = false;
                                }
                                int.TryParse(DT.Rows[i]["REGISTRATION_LIMITS"].ToString(), out intmaxREGISTRATION_LIMITS);//最大挂号总数
                                int.TryParse(DT.Rows[i]["APPOINTMENT_LIMITS"].ToString(), out intmaxAPPOINTMENT_LIMITS);//最大预约总数
                                int.TryParse(DT.Rows[i]["REGISTRATION_NUM"].ToString(), out intmaxNUM);  //已挂号数
                                int.TryParse(DT.Rows[i]["APPOINTMENT_NUM"].ToString(), out intAPPOINTMENT_NUM);//已预约数
                                int.TryParse(DT.Rows[i]["CURRENT_NO"].ToString(), out intNUM); //已叫号数
                                // The slot gets "2" when the two limits added together fall below
                                // CURRENT_NO. For example, limits of 20 and 10 with CURRENT_NO 35
                                // give 30 - 35 = -5, so the flag is "2". With CURRENT_NO 25 the
                                // result is 5 and the flag is "1".
                                if ((intmaxREGISTRATION_LIMITS + intmaxAPPOINTMENT_LIMITS - intNUM) < 0 & flag)
                                {
                                    XmlElement reserveflag = xmlDoc2.CreateNode("reserveflag", "2");
                                    row.AppendChild(reserveflag);
                                }
                                else
                                {
                                    XmlElement reserveflag = xmlDoc2.CreateNode("reserveflag", "1");
                                    row.AppendChild(reserveflag);
                                }
                            }
                        } 
                        else
                        {
                            XmlElement reserveflag = xmlDoc2.CreateNode("reserveflag", "6");
                            row.AppendChild(reserveflag);
                        }
                        // specialty is written empty on every row.
                        XmlElement specialty = xmlDoc2.CreateNode("specialty", "");
                        row.AppendChild(specialty);
                        // schedulelist prefixes TIME_DESC with what ToDateLayout.Week returns for
                        // CLINIC_DATE. When TIME_DESC is empty, the element is written empty.
                        if (!string.IsNullOrEmpty(dr["TIME_DESC"].ToString()))
                        {
                            XmlElement schedulelist = xmlDoc2.CreateNode("schedulelist", ToDateLayout.Week(dr["CLINIC_DATE"].ToString()) + dr["TIME_DESC"].ToString());
                            row.AppendChild(schedulelist);
                        }
                        else
                        {
                            XmlElement schedulelist = xmlDoc2.CreateNode("schedulelist", dr["TIME_DESC"].ToString()??"");
                            row.AppendChild(schedulelist);
                        }
                        //追加节点到根，此步完成后最终生成的根节点的行数是i
                        root.AppendChild(row);
                    }
                    xmlDoc2.SetNodeValue("response", root);
                    strRetXml = xmlDoc2.GetXmlString();
                }
                else
                {
                    // The no-data branch logs the count query through AddLog.AddTxt. It answers
                    // with returncode 0, zero totals and one data_row whose fields are all empty,
                    // so the reply keeps the same element layout as a successful one.
                    AddLog.AddTxt(strALLSQL.ToString(), "住院单", "获取具体日期门诊安排的号源情况");

                    ToXML xmlDoc4 = new ToXML();
                    xmlDoc4.CreatXml();
                    XmlElement returnresult = xmlDoc4.CreateNode("returnresult", null);
                    XmlElement returncode = xmlDoc4.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlDoc4.CreateNode("errormsg", "失败。未查找到有效数据！");
                    returnresult.AppendChild(errormsg);
                    xmlDoc4.SetNodeValue("response", returnresult);
                    XmlElement pageactionout = xmlDoc4.CreateNode("pageactionout", null);
                    XmlElement currentpagenum = xmlDoc4.CreateNode("currentpagenum", strCurrentPageNum);
                    pageactionout.AppendChild(currentpagenum);
                    XmlElement rowcountall = xmlDoc4.CreateNode("rowcountall", "0");
                    pageactionout.AppendChild(rowcountall);
                    XmlElement pagecountall = xmlDoc4.CreateNode("pagecountall", "0");
                    pageactionout.AppendChild(pagecountall);
                    XmlElement currentpagecount = xmlDoc4.CreateNode("currentpagecount", "0");
                    pageactionout.AppendChild(currentpagecount);
                    xmlDoc4.SetNodeValue("response", pageactionout);
                    XmlElement root = xmlDoc4.CreateNode("data", null);
                    // The loop runs exactly once, producing that one placeholder row.
                    for (int i = 0; i < 1; i++)
                    {
                        //行节点 
                        XmlElement row = xmlDoc4.CreateNode("data_row", null);
                        XmlElement scheduleid = xmlDoc4.CreateNode("scheduleid", "");
                        row.AppendChild(scheduleid);
                        XmlElement outpdate = xmlDoc4.CreateNode("outpdate", "");
                        row.AppendChild(outpdate);
                        XmlElement timeinterval = xmlDoc4.CreateNode("timeinterval", "");
                        row.AppendChild(timeinterval);
                        XmlElement deptcode = xmlDoc4.CreateNode("deptcode", "");
                        row.AppendChild(deptcode);
                        XmlElement deptname = xmlDoc4.CreateNode("deptname", "");
                        row.AppendChild(deptname);
                        XmlElement doctorno = xmlDoc4.CreateNode("doctorno", "");
                        row.AppendChild(doctorno);
                        XmlElement doctorname = xmlDoc4.CreateNode("doctorname", "");
                        row.AppendChild(doctorname);
                        XmlElement doctortitle = xmlDoc4.CreateNode("doctortitle", "");
                        row.AppendChild(doctortitle);
                        XmlElement outptypename = xmlDoc4.CreateNode("outptypename", "");
                        row.AppendChild(outptypename);
                        XmlElement clinicfee = xmlDoc4.CreateNode("clinicfee", "");
                        row.AppendChild(clinicfee);
                        XmlElement registrationfee = xmlDoc4.CreateNode("registrationfee", "");
                        row.AppendChild(registrationfee);
                        XmlElement reserveflag = xmlDoc4.CreateNode("reserveflag", "");
                        row.AppendChild(reserveflag);
                        XmlElement specialty = xmlDoc4.CreateNode("specialty", "");
                        row.AppendChild(specialty);
                        XmlElement schedulelist = xmlDoc4.CreateNode("schedulelist", "");
                        row.AppendChild(schedulelist);
                        //追加节点到根，此步完成后最终生成的根节点的行数是i
                        root.AppendChild(row);
                    }
                    xmlDoc4.SetNodeValue("response", root);
                    strRetXml = xmlDoc4.GetXmlString();
                }
                // Both the success and no-data replies are encrypted with the same strKey used to
                // decrypt the request.
                jiaXml = AESHelper.AesJiaMi(strRetXml, strKey);
                return jiaXml;

            }
            catch (Exception ex)
            {
                // Any exception from the try block, including parse, date and database failures,
                // is reported with its full ex.ToString() text in errormsg and encrypted like a
                // normal reply.
                ToXML xmlDoc = new ToXML();
                xmlDoc.CreatXml();
                XmlElement returnResult = xmlDoc.CreateNode("returnresult", null);
                XmlElement returncode = xmlDoc.CreateNode("returncode", "0");
                returnResult.AppendChild(returncode);
                XmlElement errormsg = xmlDoc.CreateNode("errormsg", ex.ToString());
                returnResult.AppendChild(errormsg);
                xmlDoc.SetNodeValue("response", returnResult);
                strRetXml = xmlDoc.GetXmlString();
                jiaXml = AESHelper.AesJiaMi(strRetXml, strKey);
                return jiaXml;
            }
        }

        /// <summary>
        /// Looks up the slots for one scheduleid produced by GetScheduleList and returns one
        /// data_row per matching view row. Each row carries a regflag and the hospital code from
        /// HisModel.strHisCode.
        /// </summary>
        [WebMethod(Description = "获取一个日排班的分时信息")]
        public string GetSchedulePartTime(string strXML)
        {
            string jiaXml;
            try
            {
                strXML = AESHelper.AesJieMi(strXML, strKey);
                ToXML xmlDoc = new ToXML();
                xmlDoc.CreatXml(strXML);
                var strUserID = xmlDoc.GetFirstValue(@"request/invoker/requestid");
                var strPassword = xmlDoc.GetFirstValue(@"request/invoker/password");
                var strscheduleid = xmlDoc.GetFirstValue(@"request/requestdata/scheduleid");
                if (!strUserID.Equals(strID) || !strPassword.Equals(strPassWord))
                {
                    ToXML xmlDocM = new ToXML();
                    xmlDocM.CreatXml();
                    XmlElement returnresult = xmlDocM.CreateNode("returnresult", null);
                    XmlElement returncode = xmlDocM.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlDocM.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    xmlDocM.SetNodeValue("response", returnresult);
                    strRetXml = xmlDocM.GetXmlString();
                    jiaXml = AESHelper.AesJiaMi(strRetXml, strKey);
                    return jiaXml;
                }
                // The scheduleid is split on '_' and only infos[0], the clinic date, and infos[2],
                // the clinic label, are used. An id with fewer than three pieces makes infos[2]
                // throw IndexOutOfRangeException, which the catch block reports.
                string[] infos = strscheduleid.Split('_');
                // Oracle converts the date piece with the mask yyyy-mm-dd hh24:mi:ss, so it must
                // arrive in that text form for TO_DATE to succeed. TIME_DESC is not part of the
                // filter, so every time interval with the same date and label is returned.
                var sql = @" select * from (SELECT V_STAFF_DICT_DR.*,rownum rn FROM V_STAFF_DICT_DR)
                where clinic_date=to_date('" + infos[0].Replace("'", "''") + @"','yyyy-mm-dd hh24:mi:ss') AND CLINIC_LABEL='" + infos[2].Replace("'", "''") + "'";

                DataTable DT = ToOracle.ExecuteSqlToDT(sql);
                // With one or more matches the reply holds returncode 1 and a data element.
                // Otherwise it holds returncode 0 and one empty placeholder row.
                if (DT != null && DT.Rows.Count > 0)
                {
                    ToXML xmlDoc2 = new ToXML();
                    xmlDoc2.CreatXml();
                    XmlElement returnResult = xmlDoc2.CreateNode("returnresult", null);
                    XmlElement returncode = xmlDoc2.CreateNode("returncode", "1");
                    returnResult.AppendChild(returncode);
                    XmlElement errormsg = xmlDoc2.CreateNode("errormsg", "成功");
                    returnResult.AppendChild(errormsg);
                    xmlDoc2.SetNodeValue("response", returnResult);
                    XmlElement root = xmlDoc2.CreateNode("data", null);
                    for (int i = 0; i < DT.Rows.Count; i++)
                    {
                        DataRow dr = DT.Rows[i];
                        //行节点 
                        XmlElement row = xmlDoc2.CreateNode("data_row", null);
                        XmlElement parttimeid = xmlDoc2.CreateNode("parttimeid", dr["TIME_DESC"].ToString());
                        row.AppendChild(parttimeid);
                        XmlElement hospitalid = xmlDoc2.CreateNode("hospitalid", HisModel.strHisCode);
                        row.AppendChild(hospitalid);
                        // The scheduleid is rebuilt from the matched row in the same
                        // date_time_label layout, so each returned row carries the id of its own
                        // time interval.
                        XmlElement scheduleidnew = xmlDoc2.CreateNode("scheduleid", dr["CLINIC_DATE"].ToString() + "_" + dr["TIME_DESC"].ToString() + "_" + dr["CLINIC_LABEL"].ToString());
                        row.AppendChild(scheduleidnew);
                        // starttime and endtime are written empty on every row.
                        XmlElement starttime = xmlDoc2.CreateNode("starttime", "");
                        row.AppendChild(starttime);
                        XmlElement endtime = xmlDoc2.CreateNode("endtime", "");
                        row.AppendChild(endtime);
                        // regflag is "1" when the row has a clinic label and "-1" when the label
                        // is empty.
                        if (!string.IsNullOrEmpty(dr["CLINIC_LABEL"].ToString()))
                        {
                            XmlElement regflag = xmlDoc2.CreateNode("regflag", "1");
                            row.AppendChild(regflag);
                        }
                        else
                        {
                            XmlElement regflag = xmlDoc2.CreateNode("regflag", "-1");
                            row.AppendChild(regflag);
                        }
                        //追加节点到根，此步完成后最终生成的根节点的行数是i
                        root.AppendChild(row);
                    }
                    xmlDoc2.SetNodeValue("response", root);
                    strRetXml = xmlDoc2.GetXmlString();
                }
                else
                {
                    ToXML xmlDoc4 = new ToXML();
                    xmlDoc4.CreatXml();
                    XmlElement returnresult = xmlDoc4.CreateNode("returnresult", null);
                    XmlElement returncode = xmlDoc4.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlDoc4.CreateNode("errormsg", "失败。未查询到有效数据！");
                    returnresult.AppendChild(errormsg);
                    xmlDoc4.SetNodeValue("response", returnresult);
                    XmlElement root = xmlDoc4.CreateNode("data", null);
                    // As in GetScheduleList, the single pass builds one all-empty data_row so the
                    // data element is present even without matches.
                    for (int i = 0; i < 1; i++)
                    {
                        //行节点 
                        XmlElement row = xmlDoc4.CreateNode("data_row", null);
                        XmlElement parttimeid = xmlDoc4.CreateNode("parttimeid", "");
                        row.AppendChild(parttimeid);
                        XmlElement hospitalid = xmlDoc4.CreateNode("hospitalid", "");
                        row.AppendChild(hospitalid);
                        XmlElement scheduleid4 = xmlDoc4.CreateNode("scheduleid", "");
                        row.AppendChild(scheduleid4);
                        XmlElement starttime = xmlDoc4.CreateNode("starttime", "");
                        row.AppendChild(starttime);
                        XmlElement endtime = xmlDoc4.CreateNode("endtime", "");
                        row.AppendChild(endtime);
                        XmlElement regflag = xmlDoc4.CreateNode("regflag", "");
                        row.AppendChild(regflag);
                        //追加节点到根，此步完成后最终生成的根节点的行数是i
                        root.AppendChild(row);
                    }
                    xmlDoc4.SetNodeValue("response", root);
                    strRetXml = xmlDoc4.GetXmlString();
                }
                jiaXml = AESHelper.AesJiaMi(strRetXml, strKey);
                return jiaXml;

            }
            catch (Exception ex)
            {
                // Exceptions here get the same treatment as in GetScheduleList: a returncode 0
                // reply carrying ex.ToString(), encrypted with strKey.
                ToXML xmlDoc = new ToXML();
                xmlDoc.CreatXml();
                XmlElement returnResult = xmlDoc.CreateNode("returnresult", null);
                XmlElement returncode = xmlDoc.CreateNode("returncode", "0");
                returnResult.AppendChild(returncode);
                XmlElement errormsg = xmlDoc.CreateNode("errormsg", ex.ToString());
                returnResult.AppendChild(errormsg);
                xmlDoc.SetNodeValue("response", returnResult);
                strRetXml = xmlDoc.GetXmlString();
                jiaXml = AESHelper.AesJiaMi(strRetXml, strKey);
                return jiaXml;
            }
        }
        #endregion
    }
}
