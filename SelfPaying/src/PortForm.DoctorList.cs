/*
 * Two web methods answer XML requests about doctors: GetDoctorList returns a page of staff whose
 * job is 医生 with their department and a mark for today's schedule, and GetDoctorScheduleFlag
 * returns a page of today's arrangements with a code per row. Both take the same path: the request
 * string goes through AESHelper.AesJieMi with strKey, is parsed by ToXML, and its invoker id and
 * password are compared with strID and strPassWord. Each then runs a paged Oracle query and a
 * separate count query, builds returnresult, pageactionout and data sections, and passes the
 * result through AESHelper.AesJiaMi. Any exception becomes a returncode 0 answer carrying the
 * exception text.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;
using SystemModel.DisposeModel;
using Oracle.ManagedDataAccess.Client;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        /// 1获取医生信息
        /// </summary>
        [WebMethod(Description = "获取医生信息")]
        public string GetDoctorList(string strXML)
        {
            // The whole method sits in one try, so a bad number in the request, a parsing failure
            // or a database error all end in the catch block below, which answers with returncode
            // 0.
            try
            {
                // The incoming string is replaced by the output of AesJieMi with strKey, and only
                // that output is parsed; the credential-failure, normal and catch paths all return
                // through AesJiaMi with the same strKey.
                strXML = AESHelper.AesJieMi(strXML, strKey);
                // xmlModel holds only the parsed request; each response is built on a separate
                // ToXML instance, xmlModel1 or xmlModel2.
                ToXML xmlModel = new ToXML();
                xmlModel.CreatXml(strXML);
                string invoker_requestid = xmlModel.GetFirstValue("request/invoker/requestid");    //请求方唯一ID
                string invoker_password = xmlModel.GetFirstValue("request/invoker/password");     //请求方密码
                // currentpagenum is echoed back unchanged in pageactionout, while its parsed copy
                // intpage is what drives the SQL row window.
                string currentpagenum = xmlModel.GetFirstValue("request/pageactionin/currentpagenum");     //当前页数
                string rowsperpage = xmlModel.GetFirstValue("request/pageactionin/rowsperpage");         //每页显示多少条数据
                string pageaction = xmlModel.GetFirstValue("request/pageactionin/pageaction");         //分页动作
                string topagenum = xmlModel.GetFirstValue("request/pageactionin/topagenum");         //目标页数


                string begindate = xmlModel.GetFirstValue("request/retrieveargs/begindate");         //起始时间
                string doctorno = xmlModel.GetFirstValue("request/retrieveargs/doctorno");           //医生工号

                // Credentials are compared with strID and strPassWord by string Equals, which is
                // ordinal, so case and spacing must match exactly. If requestid or password comes
                // back null, calling Equals on it throws and the catch block answers instead of
                // this branch.
                if (!invoker_requestid.Equals(strID) || !invoker_password.Equals(strPassWord))
                {
                    //检验用户名和密码
                    ToXML xmlModel2 = new ToXML();
                    // On a credential mismatch only a returnresult section is built, with no
                    // pageactionout or data, and the method returns before any database query
                    // runs.
                    xmlModel2.CreatXml();
                    XmlElement returnresult = xmlModel2.CreateNode("returnresult", null);
                    XmlElement returncode = xmlModel2.CreateNode("returncode", "0");      //是否成功
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlModel2.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    xmlModel2.SetNodeValue("response", returnresult);
                    strRetXml = xmlModel2.GetXmlString();
                    return AESHelper.AesJiaMi(strRetXml, strKey);
                }
                // int.Parse throws on a missing or non-numeric value, so such a request is
                // answered by the catch block. A rowsperpage of 0 gives the window rn>0 and rn<=0,
                // which matches nothing and leads to the failure branch, so the later division by
                // rowsperpage is never reached with zero.
                int intpage = int.Parse(currentpagenum);  //当前页数
                int intpagesize = int.Parse(rowsperpage);   //每页显示多少条
                // The page window comes from the row numbers of the inner query. For example, page
                // 3 with 10 rows per page gives rn>20 and rn<=30. The row numbers are assigned
                // over the matching doctors in name order.
                string sql = @"select DEPT_CODE,DEPT_NAME,USER_NAME,EMP_NO,INPUT_CODE,NAME,TITLE,CREATE_DATE,rn from ( select t.*,rownum rn from ( select STAFF_DICT.DEPT_CODE,DEPT_NAME,USER_NAME,EMP_NO,STAFF_DICT.INPUT_CODE,NAME,TITLE,CREATE_DATE
 from   STAFF_DICT left join DEPT_DICT
                on(STAFF_DICT.dept_code=DEPT_DICT.DEPT_CODE)
                   where   job='医生'";

                // This condition is added to the innermost query, so it is applied before the rows
                // are numbered.
                if (doctorno != null && !doctorno.Equals(""))
                {
                    // Single quotes in doctorno are doubled before it is placed in the SQL
                    // literal, so a value like ab'c becomes 'ab''c' and stays one string in the
                    // query.
                    sql += " and user_name='" + doctorno.Replace("'", "''") + "' ";
                }
                // The rn bounds are computed in C# and concatenated as numbers. An intpage of 1
                // gives the lower bound 0, so the first numbered row, rn 1, is included.
                sql += " order by name) t) where  rn>" + (intpage - 1) * intpagesize + " and rn<=" + intpage * intpagesize + " ";

                // dt holds at most intpagesize rows, one per doctor on the requested page; whether
                // it has rows alone decides between the success and failure responses below.
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                // countSql selects the same doctors without a page window, and only its row count
                // is read, for rowcountall and pagecountall; its columns and ordering do not reach
                // the response.
                string countSql = @"select DEPT_CODE,DEPT_NAME,USER_NAME,EMP_NO,INPUT_CODE,NAME,TITLE,CREATE_DATE,rn,job from ( select STAFF_DICT.DEPT_CODE,DEPT_NAME,USER_NAME,EMP_NO,STAFF_DICT.INPUT_CODE,NAME,TITLE,CREATE_DATE
,rownum rn,job from   STAFF_DICT left join DEPT_DICT
                on(STAFF_DICT.dept_code=DEPT_DICT.DEPT_CODE)
                   where   job='医生') where job='医生'";
                if (doctorno != null && !doctorno.Equals(""))
                {
                    // The doctorno filter is applied here too, so the total is counted under the
                    // same doctor filter as the page.
                    countSql += " and user_name='" + doctorno.Replace("'", "''") + "' ";
                }
                countSql += " order by name";
                DataTable dt2 = ToOracle.ExecuteSqlToDT(countSql);
                ToXML xmlModel1 = new ToXML();
                xmlModel1.CreatXml();

                // A null or empty page, including a page number past the last page, takes the
                // failure branch with returncode 0 even when doctors exist on earlier pages.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // returncode 1 and errormsg 成功 are sent only when the requested page has at
                    // least one row.
                    XmlElement returnresult = xmlModel1.CreateNode("returnresult", null);
                    XmlElement returncode = xmlModel1.CreateNode("returncode", "1");      //是否成功
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlModel1.CreateNode("errormsg", "成功");
                    returnresult.AppendChild(errormsg);
                    xmlModel1.SetNodeValue("response", returnresult);

                    XmlElement pageactionout = xmlModel1.CreateNode("pageactionout", null);
                    XmlElement currentpagenum2 = xmlModel1.CreateNode("currentpagenum", currentpagenum);  //当前页码
                    pageactionout.AppendChild(currentpagenum2);
                    // rowcountall reports the size of the count query, not of this page;
                    // currentpagecount below carries the page size.
                    XmlElement rowcountall = xmlModel1.CreateNode("rowcountall", dt2.Rows.Count.ToString());  //当前记录总数
                    pageactionout.AppendChild(rowcountall);
                    // pagecountall rounds up: 25 matching rows at 10 per page gives 25 % 10 = 5,
                    // so 25 / 10 + 1 = 3 pages, while 20 rows gives 20 % 10 = 0 and exactly 20 /
                    // 10 = 2 pages.
                    if (dt2.Rows.Count % int.Parse(rowsperpage) > 0)
                    {
                        XmlElement pagecountall = xmlModel1.CreateNode("pagecountall", (dt2.Rows.Count / int.Parse(rowsperpage) + 1).ToString());  //符合条件的总页数
                        pageactionout.AppendChild(pagecountall);
                    }
                    else
                    {
                        XmlElement pagecountall = xmlModel1.CreateNode("pagecountall", (dt2.Rows.Count / int.Parse(rowsperpage)).ToString());  //符合条件的总页数
                        pageactionout.AppendChild(pagecountall);
                    }
                    // currentpagecount is the number of rows on this page, which falls below
                    // rowsperpage when the window runs past the last numbered row.
                    XmlElement currentpagecount = xmlModel1.CreateNode("currentpagecount", dt.Rows.Count.ToString());
                    pageactionout.AppendChild(currentpagecount);

                    // SetNodeValue is called on response three times in this method's success
                    // path, in the order returnresult, pageactionout, data.
                    xmlModel1.SetNodeValue("response", pageactionout);

                    XmlElement data = xmlModel1.CreateNode("data", null);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        XmlElement data_row = xmlModel1.CreateNode("data_row", null);
                        // hospitalid and hospitalname are read from HisModel for each row rather
                        // than from the query result.
                        XmlElement hospitalid = xmlModel1.CreateNode("hospitalid", HisModel.strHisCode);    //医院编码
                        data_row.AppendChild(hospitalid);
                        XmlElement hospitalname = xmlModel1.CreateNode("hospitalname", HisModel.strHisName);      //医院名称
                        data_row.AppendChild(hospitalname);
                        XmlElement deptcode = xmlModel1.CreateNode("deptcode", dr["DEPT_CODE"].ToString());  //科室代码
                        data_row.AppendChild(deptcode);
                        XmlElement deptname = xmlModel1.CreateNode("deptname", dr["DEPT_NAME"].ToString());       //科室名称
                        data_row.AppendChild(deptname);
                        // doctorno is filled from USER_NAME, the same column the doctorno request
                        // filter and the schedule lookup compare against, while doctorcode carries
                        // EMP_NO.
                        XmlElement doctorno2 = xmlModel1.CreateNode("doctorno", dr["USER_NAME"].ToString());        //医生工号
                        data_row.AppendChild(doctorno2);
                        XmlElement doctorcode = xmlModel1.CreateNode("doctorcode", dr["EMP_NO"].ToString());     //医生工号
                        data_row.AppendChild(doctorcode);
                        // deleted_flag is the constant 0 here, whatever the staff row holds.
                        XmlElement deleted_flag = xmlModel1.CreateNode("deleted_flag", "0");      //医生状态
                        data_row.AppendChild(deleted_flag);
                        XmlElement inputcode = xmlModel1.CreateNode("inputcode", dr["INPUT_CODE"].ToString());      //第三方自己的医生code
                        data_row.AppendChild(inputcode);
                        XmlElement doctorname = xmlModel1.CreateNode("doctorname", dr["NAME"].ToString());        //医生姓名
                        data_row.AppendChild(doctorname);
                        XmlElement doctortitle = xmlModel1.CreateNode("doctortitle", dr["TITLE"].ToString());      //医生职称
                        data_row.AppendChild(doctortitle);
                        // specialty, spinputcode, the three picture URL fields and doctordes are
                        // always sent empty; nothing from the row is read into them.
                        XmlElement specialty = xmlModel1.CreateNode("specialty", "");
                        data_row.AppendChild(specialty);
                        XmlElement spinputcode = xmlModel1.CreateNode("spinputcode", "");
                        data_row.AppendChild(spinputcode);
                        XmlElement doctorsmallpicurl = xmlModel1.CreateNode("doctorsmallpicurl", "");
                        data_row.AppendChild(doctorsmallpicurl);
                        XmlElement doctormiddlepicurl = xmlModel1.CreateNode("doctormiddlepicurl", "");
                        data_row.AppendChild(doctormiddlepicurl);
                        XmlElement doctorbigpicurl = xmlModel1.CreateNode("doctorbigpicurl", "");
                        data_row.AppendChild(doctorbigpicurl);
                        XmlElement doctordes = xmlModel1.CreateNode("doctordes", "");                     //医生简介
                        data_row.AppendChild(doctordes);


                        // A second query runs for each doctor on the page, so a page of 10 rows
                        // costs 10 extra queries. It matches rows whose clinic_date equals the
                        // server's current date, formatted as yyyy/MM/dd in C# and read back with
                        // Oracle's yyyy/mm/dd mask, in which mm means month.
                        string sqlstr1 = @"select   * from V_STAFF_DICT_DR where  clinic_date=to_date('" + DateTime.Now.ToString("yyyy/MM/dd") + "','yyyy/mm/dd') and  doctor='" + dr["user_name"].ToString().Replace("'", "''") + "' ";

                        DataTable dtTodaySchedule = ToOracle.ExecuteSqlToDT(sqlstr1);

                        // Any matching row for today sets scheduleflag to 1 and none sets it to 0;
                        // the two branches otherwise append the same elements in the same order.
                        if (dtTodaySchedule != null && dtTodaySchedule.Rows.Count > 0)
                        {


                            // The schedule query's own columns are not copied into the row; only
                            // whether it returned any rows matters.
                            XmlElement scheduleflag = xmlModel1.CreateNode("scheduleflag", "1");
                            data_row.AppendChild(scheduleflag);

                            XmlElement realnamecheckin = xmlModel1.CreateNode("realnamecheckin", "");
                            data_row.AppendChild(realnamecheckin);

                            // createtime and lastmodify both come from the same CREATE_DATE value
                            // through ToDateLayout.GetDate with the pattern yyyy-MM-dd HH:mm:ss,
                            // so they carry the same text.
                            XmlElement createtime = xmlModel1.CreateNode("createtime", ToDateLayout.GetDate(dr["CREATE_DATE"].ToString(), "yyyy-MM-dd HH:mm:ss"));
                            data_row.AppendChild(createtime);
                            XmlElement lastmodify = xmlModel1.CreateNode("lastmodify", ToDateLayout.GetDate(dr["CREATE_DATE"].ToString(), "yyyy-MM-dd HH:mm:ss"));   //创建时间
                            data_row.AppendChild(lastmodify);
                            XmlElement clinictpyecode = xmlModel1.CreateNode("clinictpyecode", "");
                            data_row.AppendChild(clinictpyecode);
                            XmlElement clinictpyename = xmlModel1.CreateNode("clinictpyename", "");
                            data_row.AppendChild(clinictpyename);
                            data.AppendChild(data_row);
                        }
                        else
                        {
                            XmlElement scheduleflag = xmlModel1.CreateNode("scheduleflag", "0");    //是否有号
                            data_row.AppendChild(scheduleflag);
                            XmlElement realnamecheckin = xmlModel1.CreateNode("realnamecheckin", "");      //是否能够实名认证
                            data_row.AppendChild(realnamecheckin);
                            XmlElement createtime = xmlModel1.CreateNode("createtime", ToDateLayout.GetDate(dr["CREATE_DATE"].ToString(), "yyyy-MM-dd HH:mm:ss"));
                            data_row.AppendChild(createtime);
                            XmlElement lastmodify = xmlModel1.CreateNode("lastmodify", ToDateLayout.GetDate(dr["CREATE_DATE"].ToString(), "yyyy-MM-dd HH:mm:ss"));   //创建时间
                            data_row.AppendChild(lastmodify);
                            XmlElement clinictpyecode = xmlModel1.CreateNode("clinictpyecode", "");
                            data_row.AppendChild(clinictpyecode);
                            XmlElement clinictpyename = xmlModel1.CreateNode("clinictpyename", "");
                            data_row.AppendChild(clinictpyename);
                            data.AppendChild(data_row);
                        }
                    }
                    xmlModel1.SetNodeValue("response", data);
                    // strRetXml is a member of the class rather than a local, and the return at
                    // the end of the try reads whatever either branch stored in it.
                    strRetXml = xmlModel1.GetXmlString();
                }
                else
                {
                    // The failure answer is built on a fresh ToXML and reports zero for
                    // rowcountall, pagecountall and currentpagecount, even when the count query
                    // found doctors.
                    ToXML xmlModel2 = new ToXML();
                    xmlModel2.CreatXml();
                    XmlElement returnresult = xmlModel2.CreateNode("returnresult", null);
                    XmlElement returncode = xmlModel2.CreateNode("returncode", "0");      //是否成功
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlModel2.CreateNode("errormsg", "失败");
                    returnresult.AppendChild(errormsg);
                    xmlModel2.SetNodeValue("response", returnresult);


                    XmlElement pageactionout = xmlModel2.CreateNode("pageactionout", null);
                    XmlElement currentpagenum2 = xmlModel2.CreateNode("currentpagenum", currentpagenum);  //当前页码
                    pageactionout.AppendChild(currentpagenum2);
                    XmlElement rowcountall = xmlModel2.CreateNode("rowcountall", "0");  //当前记录总数
                    pageactionout.AppendChild(rowcountall);

                    XmlElement pagecountall = xmlModel2.CreateNode("pagecountall", "0");  //符合条件的总页数
                    pageactionout.AppendChild(pagecountall);

                    XmlElement currentpagecount = xmlModel2.CreateNode("currentpagecount", "0");
                    pageactionout.AppendChild(currentpagecount);
                    xmlModel2.SetNodeValue("response", pageactionout);

                    XmlElement data = xmlModel2.CreateNode("data", null);
                    // The loop runs exactly once, producing a single placeholder data_row with
                    // every field empty; unlike success rows it has no doctorcode or deleted_flag
                    // element.
                    for (int i = 0; i < 1; i++)
                    {
                        XmlElement data_row = xmlModel2.CreateNode("data_row", null);
                        XmlElement hospitalid = xmlModel2.CreateNode("hospitalid", "");    //医院编码
                        data_row.AppendChild(hospitalid);
                        XmlElement hospitalname = xmlModel2.CreateNode("hospitalname", "");      //医院名称
                        data_row.AppendChild(hospitalname);
                        XmlElement deptcode = xmlModel2.CreateNode("deptcode", "");  //科室代码
                        data_row.AppendChild(deptcode);
                        XmlElement deptname = xmlModel2.CreateNode("deptname", "");       //科室名称
                        data_row.AppendChild(deptname);
                        XmlElement doctorno2 = xmlModel2.CreateNode("doctorno", "");        //医生工号
                        data_row.AppendChild(doctorno2);
                        XmlElement inputcode = xmlModel2.CreateNode("inputcode", "");      //第三方自己的医生code
                        data_row.AppendChild(inputcode);
                        XmlElement doctorname = xmlModel2.CreateNode("doctorname", "");        //医生姓名
                        data_row.AppendChild(doctorname);
                        XmlElement doctortitle = xmlModel2.CreateNode("doctortitle", "");      //医生职称
                        data_row.AppendChild(doctortitle);
                        XmlElement specialty = xmlModel2.CreateNode("specialty", "");
                        data_row.AppendChild(specialty);
                        XmlElement spinputcode = xmlModel2.CreateNode("spinputcode", "");
                        data_row.AppendChild(spinputcode);
                        XmlElement doctorsmallpicurl = xmlModel2.CreateNode("doctorsmallpicurl", "");
                        data_row.AppendChild(doctorsmallpicurl);
                        XmlElement doctormiddlepicurl = xmlModel2.CreateNode("doctormiddlepicurl", "");
                        data_row.AppendChild(doctormiddlepicurl);
                        XmlElement doctorbigpicurl = xmlModel2.CreateNode("doctorbigpicurl", "");
                        data_row.AppendChild(doctorbigpicurl);
                        XmlElement doctordes = xmlModel2.CreateNode("doctordes", "");                     //医生简介
                        data_row.AppendChild(doctordes);
                        XmlElement scheduleflag = xmlModel2.CreateNode("scheduleflag", "");    //是否有号
                        data_row.AppendChild(scheduleflag);
                        XmlElement realnamecheckin = xmlModel2.CreateNode("realnamecheckin", "");      //是否能够实名认证
                        data_row.AppendChild(realnamecheckin);
                        XmlElement createtime = xmlModel2.CreateNode("createtime", "");
                        data_row.AppendChild(createtime);
                        XmlElement lastmodify = xmlModel2.CreateNode("lastmodify", "");   //创建时间
                        data_row.AppendChild(lastmodify);
                        XmlElement clinictpyecode = xmlModel2.CreateNode("clinictpyecode", "");
                        data_row.AppendChild(clinictpyecode);
                        XmlElement clinictpyename = xmlModel2.CreateNode("clinictpyename", "");
                        data_row.AppendChild(clinictpyename);
                        data.AppendChild(data_row);
                    }
                    xmlModel2.SetNodeValue("response", data);
                    strRetXml = xmlModel2.GetXmlString();
                }
                // The XML stored in strRetXml by either branch is passed through AesJiaMi with
                // strKey before returning.
                return AESHelper.AesJiaMi(strRetXml, strKey);
            }
            catch (Exception ex)
            {
                // Any exception in the try lands here, and the full ex.ToString() text, stack
                // trace included, is sent back as errormsg with returncode 0.
                ToXML xmlModel2 = new ToXML();
                xmlModel2.CreatXml();
                XmlElement returnresult = xmlModel2.CreateNode("returnresult", null);
                XmlElement returncode = xmlModel2.CreateNode("returncode", "0");      //是否成功
                returnresult.AppendChild(returncode);
                XmlElement errormsg = xmlModel2.CreateNode("errormsg", ex.ToString());
                returnresult.AppendChild(errormsg);
                xmlModel2.SetNodeValue("response", returnresult);
                strRetXml = xmlModel2.GetXmlString();
                return AESHelper.AesJiaMi(strRetXml, strKey);
            }
        }

        /// <summary>
        /// 获取制定医生当前可约状态
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "获取制定医生当前可约状态")]
        public string GetDoctorScheduleFlag(string strXML)
        {
            // Request handling up to the credential check matches GetDoctorList; here the retrieve
            // arguments are deptcode and doctorno, and each filter is added only when its value is
            // not null or empty.
            try
            {
                strXML = AESHelper.AesJieMi(strXML, strKey);
                // xmlModel is the parsed request only; responses are built on xmlModel1 or
                // xmlModel2.
                ToXML xmlModel = new ToXML();
                xmlModel.CreatXml(strXML);
                string invoker_requestid = xmlModel.GetFirstValue("request/invoker/requestid");    //请求方唯一ID
                string invoker_password = xmlModel.GetFirstValue("request/invoker/password");     //请求方密码
                string currentpagenum = xmlModel.GetFirstValue("request/pageactionin/currentpagenum");     //当前页数
                string rowsperpage = xmlModel.GetFirstValue("request/pageactionin/rowsperpage");         //每页显示多少条数据
                string pageaction = xmlModel.GetFirstValue("request/pageactionin/pageaction");         //分页动作
                string topagenum = xmlModel.GetFirstValue("request/pageactionin/topagenum");         //目标页数


                string deptcode = xmlModel.GetFirstValue("request/retrieveargs/deptcode");         //科室编码
                string doctorno = xmlModel.GetFirstValue("request/retrieveargs/doctorno");        //医生工号

                // As in GetDoctorList, a mismatch returns only returnresult with returncode 0 and
                // runs no query; a null requestid or password throws and ends in the catch block.
                if (!invoker_requestid.Equals(strID) || !invoker_password.Equals(strPassWord))
                {
                    //检验用户名和密码
                    ToXML xmlModel2 = new ToXML();
                    xmlModel2.CreatXml();
                    XmlElement returnresult = xmlModel2.CreateNode("returnresult", null);
                    XmlElement returncode = xmlModel2.CreateNode("returncode", "0");      //是否成功
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlModel2.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    xmlModel2.SetNodeValue("response", returnresult);
                    strRetXml = xmlModel2.GetXmlString();
                    return AESHelper.AesJiaMi(strRetXml, strKey);
                }
                // int.Parse failures on the paging values go to the catch block; a rowsperpage of
                // 0 yields an empty window and so the failure branch, never the division further
                // down.
                int intpage = int.Parse(currentpagenum);  //当前页数
                int intpagesize = int.Parse(rowsperpage);   //每页显示多少条
                // The inner join keeps only staff with a V_ARRANGE row dated today, and a doctor
                // with several such rows appears once per row, each taking its own rn. There is no
                // ORDER BY, so rownum follows the order in which Oracle returns the joined rows.
                string sql = @"select * from (SELECT a.*,b.*,rownum rn FROM  STAFF_DICT A inner JOIN V_ARRANGE B
 ON(a.user_name = b.doctor AND CLINIC_DATE = to_date('" + DateTime.Now.ToString("yyyy/MM/dd") + @"', 'YYYY/MM/DD')) WHERE  job='医生'";
                // The department and doctor filters are added to the inner WHERE, before rownum is
                // assigned.
                if (!String.IsNullOrEmpty(deptcode))
                {
                    // Quotes are doubled in deptcode as for doctorno, keeping each value inside
                    // its SQL literal.
                    sql += " and dept_code='" + deptcode.Replace("'", "''") + "'";
                }
                if (!String.IsNullOrEmpty(doctorno))
                {
                    sql += " and user_name='" + doctorno.Replace("'", "''") + "'";
                }
                // Page 2 with 5 rows per page gives the window rn>5 and rn<=10.
                sql += ") WHERE rn>" + (intpage - 1) * intpagesize + " and rn<=" + intpage * intpagesize;
                // The columns read below, such as REGISTRATION_LIMITS, CURRENT_NO and TIME_DESC,
                // come from the a.* and b.* columns of this join.
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);

                // This count query repeats the join and filters without the rn window, so
                // rowcountall counts the rows that appear across all pages of dt.
                string sql2 = @"select * from (SELECT a.*,b.*,rownum rn FROM  STAFF_DICT A inner JOIN V_ARRANGE B
 ON(a.user_name=b.doctor AND CLINIC_DATE=to_date('" + DateTime.Now.ToString("yyyy/MM/dd") + @"','YYYY/MM/DD'))) WHERE  job='医生' ";
                if (!String.IsNullOrEmpty(deptcode))
                {
                    sql2 += " and dept_code='" + deptcode.Replace("'", "''") + "'";
                }
                if (!String.IsNullOrEmpty(doctorno))
                {
                    sql2 += " and user_name='" + doctorno.Replace("'", "''") + "'";
                }
                // dt2 is read only through its row count, for rowcountall and pagecountall.
                DataTable dt2 = ToOracle.ExecuteSqlToDT(sql2);

                ToXML xmlModel1 = new ToXML();
                xmlModel1.CreatXml();

                // An empty page, including one past the last, takes the failure branch, which also
                // writes a log entry.
                if (dt != null && dt.Rows.Count > 0)
                {
                    XmlElement returnresult = xmlModel1.CreateNode("returnresult", null);
                    XmlElement returncode = xmlModel1.CreateNode("returncode", "1");      //是否成功
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlModel1.CreateNode("errormsg", "成功");
                    returnresult.AppendChild(errormsg);
                    xmlModel1.SetNodeValue("response", returnresult);

                    XmlElement pageactionout = xmlModel1.CreateNode("pageactionout", null);
                    XmlElement currentpagenum2 = xmlModel1.CreateNode("currentpagenum", currentpagenum);  //当前页码
                    pageactionout.AppendChild(currentpagenum2);
                    XmlElement rowcountall = xmlModel1.CreateNode("rowcountall", dt2.Rows.Count.ToString());  //当前记录总数
                    pageactionout.AppendChild(rowcountall);
                    // pagecountall is the row count divided by rowsperpage, rounded up: 7 rows at
                    // 5 per page gives 7 % 5 = 2, so 7 / 5 + 1 = 2 pages.
                    if (dt2.Rows.Count % int.Parse(rowsperpage) > 0)
                    {
                        XmlElement pagecountall = xmlModel1.CreateNode("pagecountall", (dt2.Rows.Count / int.Parse(rowsperpage) + 1).ToString());  //符合条件的总页数
                        pageactionout.AppendChild(pagecountall);
                    }
                    else
                    {
                        XmlElement pagecountall = xmlModel1.CreateNode("pagecountall", (dt2.Rows.Count / int.Parse(rowsperpage)).ToString());  //符合条件的总页数
                        pageactionout.AppendChild(pagecountall);
                    }
                    XmlElement currentpagecount = xmlModel1.CreateNode("currentpagecount", dt.Rows.Count.ToString());
                    pageactionout.AppendChild(currentpagecount);

                    xmlModel1.SetNodeValue("response", pageactionout);

                    XmlElement data = xmlModel1.CreateNode("data", null);
                    // One data_row is built per joined row, so a doctor with two arrangements
                    // today gets two data_row elements with the same doctorno, each with its own
                    // flag.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow dr = dt.Rows[i];
                        XmlElement data_row = xmlModel1.CreateNode("data_row", null);
                        // Each row here reports only hospitalid, doctorno and scheduleflag; no
                        // department or name fields are sent by this method.
                        XmlElement hospitalid = xmlModel1.CreateNode("hospitalid", HisModel.strHisCode);    //医院编码
                        data_row.AppendChild(hospitalid);
                        XmlElement doctorno1 = xmlModel1.CreateNode("doctorno", dr["USER_NAME"].ToString());        //医生工号
                        data_row.AppendChild(doctorno1);
                        // Each counter starts at 0, and int.TryParse also writes 0 when a column
                        // is null, empty or not an integer, so missing values count as zero.
                        int register_limits = 0;
                        int appointment_limits = 0;
                        int register_num = 0;
                        int appointment_num = 0;
                        int current_no = 0;
                        int.TryParse(dt.Rows[i]["REGISTRATION_LIMITS"].ToString(), out register_limits);
                        int.TryParse(dt.Rows[i]["APPOINTMENT_LIMITS"].ToString(), out appointment_limits);
                        int.TryParse(dt.Rows[i]["REGISTRATION_NUM"].ToString(), out register_num);
                        int.TryParse(dt.Rows[i]["APPOINTMENT_NUM"].ToString(), out appointment_num);
                        int.TryParse(dt.Rows[i]["CURRENT_NO"].ToString(), out current_no);
                        // The flag is decided in order: first the sum of the two limits minus
                        // CURRENT_NO, then the TIME_DESC text. With limits 20 and 10 and
                        // CURRENT_NO 31, 30 - 31 = -1 gives 2; with CURRENT_NO 30 the result is 0,
                        // not negative, so TIME_DESC decides. A row that is both negative and 停诊
                        // gets 2, and a row with all values zero goes on to the TIME_DESC check.
                        if ((register_limits + appointment_limits) - current_no < 0)
                        {
                            XmlElement scheduleflag = xmlModel1.CreateNode("scheduleflag", "2");
                            data_row.AppendChild(scheduleflag);
                        }
                        else
                        {
                            // TIME_DESC must equal 停诊 exactly, by ordinal comparison, for flag 3;
                            // any other text, including an empty value, gives 1.
                            if (dr["TIME_DESC"].ToString().Equals("停诊"))
                            {
                                XmlElement scheduleflag = xmlModel1.CreateNode("scheduleflag", "3");
                                data_row.AppendChild(scheduleflag);
                            }
                            else
                            {
                                XmlElement scheduleflag = xmlModel1.CreateNode("scheduleflag", "1");
                                data_row.AppendChild(scheduleflag);
                            }
                        }

                        data.AppendChild(data_row);
                    }
                    xmlModel1.SetNodeValue("response", data);
                    strRetXml = xmlModel1.GetXmlString();
                }
                else
                {
                    // The text logged here is sql2, the count query, not the page query held in
                    // sql.
                    AddLog.AddTxt(sql2.ToString(), "住院单", "获取制定医生当前可约状态");
                    ToXML xmlModel2 = new ToXML();
                    xmlModel2.CreatXml();
                    XmlElement returnresult = xmlModel2.CreateNode("returnresult", null);
                    XmlElement returncode = xmlModel2.CreateNode("returncode", "0");      //是否成功
                    returnresult.AppendChild(returncode);
                    XmlElement errormsg = xmlModel2.CreateNode("errormsg", "失败。未查找到有效数据！");
                    returnresult.AppendChild(errormsg);
                    xmlModel2.SetNodeValue("response", returnresult);


                    XmlElement pageactionout = xmlModel2.CreateNode("pageactionout", null);
                    XmlElement currentpagenum2 = xmlModel2.CreateNode("currentpagenum", currentpagenum);  //当前页码
                    pageactionout.AppendChild(currentpagenum2);
                    XmlElement rowcountall = xmlModel2.CreateNode("rowcountall", "0");  //当前记录总数
                    pageactionout.AppendChild(rowcountall);

                    XmlElement pagecountall = xmlModel2.CreateNode("pagecountall", "0");  //符合条件的总页数
                    pageactionout.AppendChild(pagecountall);

                    XmlElement currentpagecount = xmlModel2.CreateNode("currentpagecount", "0");
                    pageactionout.AppendChild(currentpagecount);
                    xmlModel2.SetNodeValue("response", pageactionout);

                    XmlElement data = xmlModel2.CreateNode("data", null);
                    // The single placeholder row carries HisModel.strHisCode as hospitalid, while
                    // doctorno and scheduleflag are empty.
                    for (int i = 0; i < 1; i++)
                    {
                        XmlElement data_row = xmlModel2.CreateNode("data_row", null);
                        XmlElement hospitalid = xmlModel2.CreateNode("hospitalid", HisModel.strHisCode);    //医院编码
                        data_row.AppendChild(hospitalid);
                        XmlElement doctorno2 = xmlModel2.CreateNode("doctorno", "");        //医生工号
                        data_row.AppendChild(doctorno2);
                        XmlElement scheduleflag = xmlModel2.CreateNode("scheduleflag", "");    //是否有号
                        data_row.AppendChild(scheduleflag);

                        data.AppendChild(data_row);
                    }
                    xmlModel2.SetNodeValue("response", data);
                    strRetXml = xmlModel2.GetXmlString();
                }
                // Both branches leave their XML in strRetXml, which is passed through AesJiaMi
                // with strKey here.
                return AESHelper.AesJiaMi(strRetXml, strKey);
            }
            catch (Exception ex)
            {
                // As in GetDoctorList, the full exception text goes back as errormsg with
                // returncode 0, passed through AesJiaMi like every other answer.
                ToXML xmlModel2 = new ToXML();
                xmlModel2.CreatXml();
                XmlElement returnresult = xmlModel2.CreateNode("returnresult", null);
                XmlElement returncode = xmlModel2.CreateNode("returncode", "0");      //是否成功
                returnresult.AppendChild(returncode);
                XmlElement errormsg = xmlModel2.CreateNode("errormsg", ex.ToString());
                returnresult.AppendChild(errormsg);
                xmlModel2.SetNodeValue("response", returnresult);
                strRetXml = xmlModel2.GetXmlString();
                return AESHelper.AesJiaMi(strRetXml, strKey);
            }
        }
    }
}
