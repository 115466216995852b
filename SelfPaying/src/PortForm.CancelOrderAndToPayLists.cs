/*
 * Implements four SOAP web methods that read and change outpatient registration data in an Oracle
 * database through the SystemModel.DisposeModel helpers. Each method parses an XML request with
 * ToXML.GetFirstValue and builds SQL text, passing caller values through EscapeSqlLiteral. It runs
 * that SQL with ToOracle and assembles a reply from ToXML nodes under response. CancelOrder is the
 * only one that decrypts its request, encrypts its reply with AESHelper and strKey, and checks
 * strID and strPassWord. The other three take and return plain XML and log input and output
 * through AddLog after their try/catch.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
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
        #region 取消挂号
        /// <summary>
        /// Cancels a registration identified by orderid: it copies the clinic_master row into
        /// clinic_returned_acct, then sets registration_status '4'. The reply has returncode 1 only
        /// when the update changes at least one row. A credential mismatch, no matching row or any
        /// exception gives returncode 0. Every reply, the exception reply included, is
        /// AES-encrypted with strKey and written through the shared strRetXml member.
        /// </summary>
        [WebMethod(Description = "预约挂号取消")]
        public string CancelOrder(string strXML)
        {
            try
            {
                // The whole request arrives encrypted, so decryption must come before CreatXml. A
                // wrong key or malformed input throws into the catch, which still answers with an
                // encrypted error.
                strXML = SystemModel.DisposeModel.AESHelper.AesJieMi(strXML, strKey);
                SystemModel.DisposeModel.ToXML strObj = new SystemModel.DisposeModel.ToXML();
                strObj.CreatXml(strXML);
                // These paths start with lower-case request, unlike the Request/... paths read by
                // the two list queries below. XML element names are case-sensitive.
                string strrequestid = strObj.GetFirstValue("request/invoker/requestid");
                string strpassword = strObj.GetFirstValue("request/invoker/password");
                string stroderno = strObj.GetFirstValue("request/requestdata/orderid");
                string strpinkey = strObj.GetFirstValue("request/requestdata/pinkey");
                string strcancelreason = strObj.GetFirstValue("request/requestdata/cancelreason");
                string stroperator = strObj.GetFirstValue("request/requestdata/operator");
                // The cancellation runs only when both requestid and password equal strID and
                // strPassWord. Otherwise no SQL is executed at all.
                if (strrequestid.Equals(strID) && strpassword.Equals(strPassWord))
                {
                    // orderid is the visit date followed by the visit number: the first 8
                    // characters go to visit_date and the rest to VISIT_NO. For an orderid of 12
                    // characters, Substring(0, 8) takes characters 0 to 7 and Substring(8, 4)
                    // takes the last four. An orderid shorter than 8 characters throws
                    // ArgumentOutOfRangeException and ends in the encrypted error reply.
                    string strVisitDate = stroderno.Substring(0, 8);
                    string strVisitNo = stroderno.Substring(8, stroderno.Length - 8);
                    // Rows already at registration_status '4' are excluded, so repeating a
                    // cancellation finds nothing and adds no second returned record. Both values
                    // are spliced into the SQL text inside quotes, which is why they go through
                    // EscapeSqlLiteral.
                    string sql = string.Format(" select * from    clinic_master where visit_date = to_date('{0}', 'yyyy/mm/dd') and VISIT_NO = '{1}' and registration_status<>'4'", EscapeSqlLiteral(strVisitDate), EscapeSqlLiteral(strVisitNo));
                    SystemModel.DisposeModel.AddLog.AddTxt("在退号表中增加一条记录" + sql, "先查询获取数据", "CancelOrder");
                    // visit_date plus VISIT_NO is the key for both this select and the later
                    // update. Only the first returned row is copied below.
                    DataTable gdt = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sql);
                    // When no uncancelled row exists, the insert is skipped but the update below
                    // still runs. That update then also matches nothing, and the reply is
                    // returncode 0.
                    if (gdt.Rows.Count > 0)
                    {
                        // Builds an INSERT for clinic_returned_acct column by column. GetInsert
                        // returns the statement text, which is both executed and written to the
                        // log.
                        SystemModel.DisposeModel.ToOraclSql Insert = new SystemModel.DisposeModel.ToOraclSql();
                        Insert.SetTableName("clinic_returned_acct");
                        // VISIT_DATE goes through Convert.ToDateTime and is reformatted as
                        // yyyy-MM-dd, so the TO_DATE mask always gets that fixed layout and the
                        // time part is dropped. Both date columns pass a whole TO_DATE(...)
                        // expression with third argument "2". Copied column values use "0".
                        Insert.SetInsert("VISIT_DATE", string.Format(" TO_DATE('{0}', 'yyyy-MM-dd')", Convert.ToDateTime(gdt.Rows[0]["VISIT_DATE"].ToString()).ToString("yyyy-MM-dd")), "2");   //挂号日期
                        // Copied values are read with ToString, so a NULL column in clinic_master
                        // becomes empty text.
                        Insert.SetInsert("VISIT_NO", gdt.Rows[0]["VISIT_NO"].ToString(), "0");   //挂号顺序号
                        Insert.SetInsert("CLINIC_LABEL", gdt.Rows[0]["CLINIC_LABEL"].ToString(), "0");   // 挂号标签
                        // Target TIME_DESC is filled from VISIT_TIME_DESC, and PATIENT_NAME below
                        // from NAME. The other copied columns keep the same name.
                        Insert.SetInsert("TIME_DESC", gdt.Rows[0]["VISIT_TIME_DESC"].ToString(), "0");   //时序描述
                        Insert.SetInsert("PATIENT_ID", gdt.Rows[0]["PATIENT_ID"].ToString(), "0");   // 病历号
                        Insert.SetInsert("PATIENT_NAME", gdt.Rows[0]["NAME"].ToString(), "0");    // 病人姓名
                        Insert.SetInsert("REGIST_FEE", gdt.Rows[0]["REGIST_FEE"].ToString(), "0");    // 挂号费
                        Insert.SetInsert("CLINIC_FEE", gdt.Rows[0]["CLINIC_FEE"].ToString(), "0");    // 诊疗费
                        Insert.SetInsert("OTHER_FEE", gdt.Rows[0]["OTHER_FEE"].ToString(), "0");  // 其他费
                        Insert.SetInsert("OPERATOR", gdt.Rows[0]["OPERATOR"].ToString(), "0");  //操作员
                        // The current server time is formatted with HH (24-hour) to match the hh24
                        // element of the TO_DATE mask.
                        Insert.SetInsert("RETURNED_DATE", string.Format(" TO_DATE('{0}', 'yyyy-mm-dd hh24:mi:ss')", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), "2");//退号日期
                        // RETURNED_OPERATOR and PAY_WAY are fixed literals, not values from the
                        // request. PAY_WAY uses third argument "1".
                        Insert.SetInsert("RETURNED_OPERATOR", "9328", "0");  //退号操作员
                        Insert.SetInsert("PAY_WAY", "微信", "1");//支付方式
                        // insertCount is only logged; it has no effect on the reply.
                        int insertCount = SystemModel.DisposeModel.ToOracle.ExecuteSqlIn(Insert.GetInsert());
                        SystemModel.DisposeModel.AddLog.AddTxt("在退号表中增加一条记录" + Insert.GetInsert(), "添加退号记录" + insertCount.ToString(), "CancelOrder");

                    }

                    // Sets the cancel status and RETURNED_DATE for the same visit_date and
                    // visit_no. The condition registration_status<>'4' makes a second call
                    // harmless: updateCount is then 0 and the reply reports failure instead of
                    // cancelling again.
                    string sql_1 = "update clinic_master set registration_status='4', RETURNED_DATE= to_date('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','yyyy/mm/dd hh24:mi:ss') where visit_date=to_date('" + EscapeSqlLiteral(strVisitDate) + "','yyyy/mm/dd') and visit_no='" + EscapeSqlLiteral(strVisitNo) + "' and registration_status<>'4' ";
                    SystemModel.DisposeModel.AddLog.AddTxt("修改clinic_master表语句" + sql_1, "取消挂号", "CancelOrder");
                    // updateCount alone decides the reply; the earlier insert result is not
                    // consulted.
                    int updateCount = SystemModel.DisposeModel.ToOracle.ExecuteSqlIn(sql_1);
                    SystemModel.DisposeModel.AddLog.AddTxt("修改clinic_master表语句" + sql_1, "取消挂号" + updateCount, "CancelOrder");
                    if (updateCount > 0)
                    {
                        // Every branch of this method builds the same reply shape: returnresult
                        // with returncode and errormsg under response. Only the two texts change.
                        SystemModel.DisposeModel.ToXML xml = new SystemModel.DisposeModel.ToXML();
                        xml.CreatXml();
                        XmlElement rootNode = xml.CreateNode("returnresult");
                        XmlElement node11 = xml.CreateNode("returncode", "1");
                        rootNode.AppendChild(node11);
                        XmlElement node1 = xml.CreateNode("errormsg", "成功（退号）");
                        rootNode.AppendChild(node1);
                        xml.SetNodeValue("response", rootNode);
                        strRetXml = xml.GetXmlString();
                    }
                    else
                    {
                        // No row changed: either no such uncancelled registration existed or it
                        // was already cancelled.
                        SystemModel.DisposeModel.ToXML xml = new SystemModel.DisposeModel.ToXML();
                        xml.CreatXml();
                        XmlElement rootNode = xml.CreateNode("returnresult");
                        XmlElement node11 = xml.CreateNode("returncode", "0");
                        rootNode.AppendChild(node11);
                        XmlElement node1 = xml.CreateNode("errormsg", "失败（退号）");
                        rootNode.AppendChild(node1);
                        xml.SetNodeValue("response", rootNode);
                        strRetXml = xml.GetXmlString();
                    }
                }
                else
                {
                    // Credential mismatch: returncode 0 is returned without touching the database.
                    SystemModel.DisposeModel.ToXML xml = new SystemModel.DisposeModel.ToXML();
                    xml.CreatXml();
                    XmlElement rootNode = xml.CreateNode("returnresult");
                    XmlElement node11 = xml.CreateNode("returncode", "0");
                    rootNode.AppendChild(node11);
                    XmlElement node1 = xml.CreateNode("errormsg", "访问用户名和密码不一致！");
                    rootNode.AppendChild(node1);
                    xml.SetNodeValue("response", rootNode);
                    strRetXml = xml.GetXmlString();
                }
                // The reply is encrypted with the same strKey that decrypted the request.
                return SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);

            }
            catch (Exception ee)
            {

                // Any failure from decryption, parsing, Substring or the database ends here, with
                // returncode 0 and the exception text as errormsg.
                SystemModel.DisposeModel.ToXML xml = new SystemModel.DisposeModel.ToXML();
                xml.CreatXml();
                XmlElement rootNode = xml.CreateNode("returnresult");

                XmlElement node11 = xml.CreateNode("returncode", "0");
                rootNode.AppendChild(node11);
                XmlElement node1 = xml.CreateNode("errormsg", ee.ToString());
                rootNode.AppendChild(node1);
                xml.SetNodeValue("response", rootNode);
                strRetXml = xml.GetXmlString();

                // The error reply is encrypted as well, so the caller always has to decrypt the
                // result.
                return SystemModel.DisposeModel.AESHelper.AesJiaMi(strRetXml, strKey);
            }
        }

        #endregion

        #region 黑名单

        /// <summary>
        /// Reads an unencrypted request and answers with ResultCode and ErrorMsg under response.
        /// The only query run reads sysdate from dual. A returned row gives ResultCode 0 with the
        /// blacklist message; no row gives -1 with the lookup-failure text.
        /// </summary>
        [WebMethod(Description = "黑名单查询")]
        public string GetHMD(string strXML)
        {
            // The reply document is created before the try so that the catch can write into it and
            // the log line after the catch can read it.
            SystemModel.DisposeModel.ToXML strXMLOUt = new SystemModel.DisposeModel.ToXML();
            strXMLOUt.CreatXml();
            try
            {
                SystemModel.DisposeModel.ToXML strObj = new SystemModel.DisposeModel.ToXML();
                strObj.CreatXml(strXML);
                // Lower-case request/... paths, matching CancelOrder rather than the Request/...
                // form used by the two list queries.
                string TransCode = strObj.GetFirstValue("request/TransCode");
                string PatientID = strObj.GetFirstValue("request/PatientID");
                string UserID = strObj.GetFirstValue("request/UserID");



                string StrSql = "select  sysdate as systemdate from dual";

                DataTable gdt = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(StrSql);
                // A null table and an empty table both take the -1 branch. The catch also uses -1,
                // with the exception text appended to ErrorMsg.
                if (gdt != null && gdt.Rows.Count > 0)
                {
                    XmlElement ResultCode = strXMLOUt.CreateNode("ResultCode", "0");
                    strXMLOUt.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = strXMLOUt.CreateNode("ErrorMsg", "您是黑名单患者，不允许预约挂号！");
                    strXMLOUt.SetNodeValue("response", ErrorMsg);

                }
                else
                {
                    XmlElement ResultCode = strXMLOUt.CreateNode("ResultCode", "-1");
                    strXMLOUt.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = strXMLOUt.CreateNode("ErrorMsg", "黑名单查询失败！");
                    strXMLOUt.SetNodeValue("response", ErrorMsg);
                }
            }
            catch (Exception e)
            {
                XmlElement ResultCode = strXMLOUt.CreateNode("ResultCode", "-1");
                strXMLOUt.SetNodeValue("response", ResultCode);
                XmlElement ErrorMsg = strXMLOUt.CreateNode("ErrorMsg", "系统错误：" + e.ToString());
                strXMLOUt.SetNodeValue("response", ErrorMsg);
            }
            // Runs on every path, after either the try or the catch, and logs the raw request and
            // the final reply text as one entry.
            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：GetHMD" + "入参：" + strXML + "出参：" + strXMLOUt.GetXmlString(), "接口出入参", "Log");
            return strXMLOUt.GetXmlString();
        }

        #endregion

        #region 查询待缴费挂号列表信息
        /// <summary>
        /// Lists a patient's registrations that still have uncharged items, one Item per
        /// registration row. Each Item holds IDs, a contract code, department, doctor, dates and a
        /// TotalCost from a separate query. An empty result or an exception still returns a List
        /// with one Item whose fields are all empty, together with ResultCode -1.
        /// </summary>
        [WebMethod(Description = "查询待缴费挂号列表信息")]
        public string QueryToPayRegList(string strXML)
        {
            // Created outside the try, as in GetHMD, because the catch and the final log both use
            // it.
            SystemModel.DisposeModel.ToXML strXMLOUt = new SystemModel.DisposeModel.ToXML();
            strXMLOUt.CreatXml();
            try
            {
                SystemModel.DisposeModel.ToXML strObj = new SystemModel.DisposeModel.ToXML();
                strObj.CreatXml(strXML);
                string TransCode = strObj.GetFirstValue("Request/TransCode");
                string PatientID = strObj.GetFirstValue("Request/PatientID");
                string UserID = strObj.GetFirstValue("Request/UserID");

                // One half joins registrations to uncharged prescriptions (outp_presc), the other
                // to uncharged treatments (outp_treat_rec). UNION merges the halves and drops
                // duplicates, so a registration found in both appears once. charge_indicator is
                // unqualified, so Oracle can resolve it only if a single joined table has that
                // column. The same escaped PatientID is spliced into both halves.
                string StrSql = @"select distinct clinic_master.*
                      from clinic_master
                      left join outp_presc
                        on (clinic_master.visit_date = outp_presc.visit_date and
                           clinic_master.visit_no = outp_presc.visit_no)
                     where charge_indicator = 0
                       and patient_id = '" + EscapeSqlLiteral(PatientID) + @"'
                    union 
                    select distinct clinic_master.*
                      from clinic_master
                      left join outp_treat_rec
                        on (clinic_master.visit_date = outp_treat_rec.visit_date and
                           clinic_master.visit_no = outp_treat_rec.visit_no)
                     where charge_indicator = 0
                       and patient_id = '" + EscapeSqlLiteral(PatientID) + @"'";

                // A null table and zero rows both lead to the no-data branch.
                DataTable gdt = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(StrSql);
                //查询到了数据
                if (gdt != null && gdt.Rows.Count > 0)
                {
                    XmlElement ResultCode = strXMLOUt.CreateNode("ResultCode", "0");
                    strXMLOUt.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = strXMLOUt.CreateNode("ErrorMsg", "成功查询待缴费挂号列表信息！");
                    strXMLOUt.SetNodeValue("response", ErrorMsg);
                    //创建父节点
                    XmlElement List = strXMLOUt.CreateNode("List");

                    // Each registration row triggers up to three more queries (department, doctor,
                    // charges), so response time grows with the number of rows.
                    for (int i = 0; i < gdt.Rows.Count; i++)
                    {
                        //创建子节点
                        XmlElement Item = strXMLOUt.CreateNode("Item");
                        //必录：挂号流水号 

                        XmlElement RegFlow = strXMLOUt.CreateNode("RegFlow", gdt.Rows[i]["CLINIC_NO"].ToString());
                        // RegFlow, RecipeNO and RecipeSEQ all carry CLINIC_NO, so the registration
                        // number also fills both prescription fields.
                        Item.AppendChild(RegFlow);

                        //必录：病人ID
                        XmlElement PatientID_Item = strXMLOUt.CreateNode("PatientID", gdt.Rows[i]["PATIENT_ID"].ToString());
                        Item.AppendChild(PatientID_Item);



                        // These three checks are independent ifs on substrings of CHARGE_TYPE:
                        // "自费" gives 01, "省" gives 11 and "市" gives 12. A charge type matching
                        // none gets no PactCode element. One containing both "省" and "市" gets two
                        // PactCode elements, 11 then 12.
                        if (gdt.Rows[i]["CHARGE_TYPE"].ToString().IndexOf("自费") >= 0)
                        {
                            //合同代码 
                            XmlElement PactCode = strXMLOUt.CreateNode("PactCode", "01");
                            Item.AppendChild(PactCode);
                        }
                        if (gdt.Rows[i]["CHARGE_TYPE"].ToString().IndexOf("省") >= 0)
                        {
                            //合同代码 
                            XmlElement PactCode = strXMLOUt.CreateNode("PactCode", "11");
                            Item.AppendChild(PactCode);
                        }
                        if (gdt.Rows[i]["CHARGE_TYPE"].ToString().IndexOf("市") >= 0)
                        {
                            XmlElement PactCode = strXMLOUt.CreateNode("PactCode", "12");
                            Item.AppendChild(PactCode);
                        }
                        //科室编码
                        string deptSql = "SELECT * FROM DEPT_DICT WHERE DEPT_CODE='" + EscapeSqlLiteral(gdt.Rows[i]["VISIT_DEPT"].ToString()) + "'";
                        // Rows[0] is read without a count check. A VISIT_DEPT missing from
                        // DEPT_DICT throws IndexOutOfRangeException, so one unknown department
                        // sends the whole call into the catch reply.
                        DataTable dtDept = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(deptSql);
                        XmlElement DepartmentID = strXMLOUt.CreateNode("DepartmentID", dtDept.Rows[0]["DEPT_CODE"].ToString());
                        Item.AppendChild(DepartmentID);

                        //科室名称
                        XmlElement DepartmentName = strXMLOUt.CreateNode("DepartmentName", dtDept.Rows[0]["DEPT_NAME"].ToString());
                        Item.AppendChild(DepartmentName);

                        // DOCTOR is matched against STAFF_DICT.USER_NAME. Unlike the department
                        // lookup, a missing doctor is tolerated and yields empty DoctorID and
                        // DoctorName.
                        string doctorSql = "select * from STAFF_DICT where USER_NAME = '" + EscapeSqlLiteral(gdt.Rows[i]["DOCTOR"].ToString()) + "' ";
                        DataTable dtDoctor = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(doctorSql);
                        if (dtDoctor != null && dtDoctor.Rows.Count > 0)
                        {
                            //医师代码 
                            XmlElement DoctorID = strXMLOUt.CreateNode("DoctorID", dtDoctor.Rows[0]["USER_NAME"].ToString());
                            Item.AppendChild(DoctorID);
                            //医师姓名 
                            XmlElement DoctorName = strXMLOUt.CreateNode("DoctorName", dtDoctor.Rows[0]["NAME"].ToString());
                            Item.AppendChild(DoctorName);
                        }
                        else
                        {
                            XmlElement DoctorID = strXMLOUt.CreateNode("DoctorID", "");
                            Item.AppendChild(DoctorID);
                            //医师姓名 
                            XmlElement DoctorName = strXMLOUt.CreateNode("DoctorName", "");
                            Item.AppendChild(DoctorName);
                        }
                        //处方号 
                        XmlElement RecipeNO = strXMLOUt.CreateNode("RecipeNO", gdt.Rows[i]["CLINIC_NO"].ToString());
                        Item.AppendChild(RecipeNO);
                        //处方顺序号 
                        XmlElement RecipeSEQ = strXMLOUt.CreateNode("RecipeSEQ", gdt.Rows[i]["CLINIC_NO"].ToString());
                        Item.AppendChild(RecipeSEQ);
                        //就诊日期 
                        XmlElement SeeTime = strXMLOUt.CreateNode("SeeTime", DateTime.Parse(gdt.Rows[i]["REGISTERING_DATE"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                        // SeeTime above parses the REGISTERING_DATE text with DateTime.Parse under
                        // the current culture and reformats it as yyyy-MM-dd HH:mm:ss. A NULL date
                        // gives empty text, which Parse rejects, and the call ends in the catch.
                        Item.AppendChild(SeeTime);

                        // Totals the uncharged amounts of one CLINIC_NO: one inner select sums
                        // outp_presc charges, the other sums rounded outp_treat_rec charges. UNION
                        // ALL keeps both subtotals even when they are equal, and the outer select
                        // rounds each to 2 places and adds them. Example: subtotals 12.345 and 3.5
                        // give 12.35 plus 3.5, so TotalCost is 15.85. With plain UNION, two equal
                        // subtotals would collapse into one.
                        string chargeSql = @"select sum(round(CHARGES,2)) charges
                                      from (select sum(charges) charges
                                              from clinic_master
                                              left join outp_presc
                                                on (clinic_master.visit_date = outp_presc.visit_date and
                                                   clinic_master.visit_no = outp_presc.visit_no)
                                             where charge_indicator = 0
                                               and patient_id = '" + EscapeSqlLiteral(PatientID) + @"'
                                               and clinic_no = '" + EscapeSqlLiteral(gdt.Rows[i]["CLINIC_NO"].ToString()) + @"'
                                            union all
                                            select sum(round(CHARGES,2)) charges
                                              from clinic_master
                                              left join outp_treat_rec
                                                on (clinic_master.visit_date = outp_treat_rec.visit_date and
                                                   clinic_master.visit_no = outp_treat_rec.visit_no)
                                             where charge_indicator = 0
                                               and patient_id = '" + EscapeSqlLiteral(PatientID) + @"'
                                               and clinic_no = '" + EscapeSqlLiteral(gdt.Rows[i]["CLINIC_NO"].ToString()) + @"')";
                        DataTable dtCharges = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(chargeSql);
                        // An aggregate without GROUP BY returns one row even when nothing matches.
                        // The SUM is then NULL, and ToString on DBNull gives an empty TotalCost.
                        if (dtCharges != null && dtCharges.Rows.Count > 0)
                        {
                            //费用合计 
                            XmlElement TotalCost = strXMLOUt.CreateNode("TotalCost", dtCharges.Rows[0]["charges"].ToString());
                            Item.AppendChild(TotalCost);
                        }
                        else
                        {
                            //费用合计 
                            XmlElement TotalCost = strXMLOUt.CreateNode("TotalCost", "0.00");
                            Item.AppendChild(TotalCost);
                        }
                        // An Item joins List only after all its lookups succeed. List itself is
                        // attached to response after the loop.
                        List.AppendChild(Item);
                    }
                    strXMLOUt.SetNodeValue("response", List);
                }
                //没有查询到数据
                else
                {
                    // No pending registrations: ResultCode -1 and a placeholder List holding one
                    // Item, with every field element present and empty.
                    XmlElement ResultCode = strXMLOUt.CreateNode("ResultCode", "-1");
                    strXMLOUt.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = strXMLOUt.CreateNode("ErrorMsg", "查询待缴费挂号列表信息失败！");
                    strXMLOUt.SetNodeValue("response", ErrorMsg);

                    //创建父节点
                    XmlElement List = strXMLOUt.CreateNode("List");
                    //创建子节点
                    XmlElement Item = strXMLOUt.CreateNode("Item");
                    //必录：挂号流水号 

                    XmlElement RegFlow = strXMLOUt.CreateNode("RegFlow", "");
                    Item.AppendChild(RegFlow);

                    //必录：病人ID
                    XmlElement PatientID_Item = strXMLOUt.CreateNode("PatientID", "");
                    Item.AppendChild(PatientID_Item);

                    //合同代码 
                    XmlElement PactCode = strXMLOUt.CreateNode("PactCode", "");
                    Item.AppendChild(PactCode);
                    //科室编码
                    XmlElement DepartmentID = strXMLOUt.CreateNode("DepartmentID", "");
                    Item.AppendChild(DepartmentID);

                    //科室名称
                    XmlElement DepartmentName = strXMLOUt.CreateNode("DepartmentName", "");
                    Item.AppendChild(DepartmentName);

                    //医师代码 
                    XmlElement DoctorID = strXMLOUt.CreateNode("DoctorID", "");
                    Item.AppendChild(DoctorID);
                    //医师姓名 
                    XmlElement DoctorName = strXMLOUt.CreateNode("DoctorName", "");
                    Item.AppendChild(DoctorName);
                    //处方号 
                    XmlElement RecipeNO = strXMLOUt.CreateNode("RecipeNO", "");
                    Item.AppendChild(RecipeNO);
                    //处方顺序号 
                    XmlElement RecipeSEQ = strXMLOUt.CreateNode("RecipeSEQ", "");
                    Item.AppendChild(RecipeSEQ);
                    //就诊日期 
                    XmlElement SeeTime = strXMLOUt.CreateNode("SeeTime", "");
                    Item.AppendChild(SeeTime);
                    //费用合计 
                    XmlElement TotalCost = strXMLOUt.CreateNode("TotalCost", "");
                    Item.AppendChild(TotalCost);
                    List.AppendChild(Item);

                    strXMLOUt.SetNodeValue("response", List);
                }

            }
            catch (Exception ee)
            {
                // The catch builds the same empty placeholder List as the no-data branch, with the
                // exception text in ErrorMsg.
                XmlElement ResultCode = strXMLOUt.CreateNode("ResultCode", "-1");
                strXMLOUt.SetNodeValue("response", ResultCode);
                XmlElement ErrorMsg = strXMLOUt.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                strXMLOUt.SetNodeValue("response", ErrorMsg);

                XmlElement List1 = strXMLOUt.CreateNode("List");

                //创建子节点
                XmlElement Item2 = strXMLOUt.CreateNode("Item");
                //必录：挂号流水号 

                XmlElement RegFlow2 = strXMLOUt.CreateNode("RegFlow", "");
                Item2.AppendChild(RegFlow2);

                //必录：病人ID
                XmlElement PatientID_Item2 = strXMLOUt.CreateNode("PatientID", "");
                Item2.AppendChild(PatientID_Item2);

                //合同代码 
                XmlElement PactCode2 = strXMLOUt.CreateNode("PactCode", "");
                Item2.AppendChild(PactCode2);
                //科室编码
                XmlElement DepartmentID2 = strXMLOUt.CreateNode("DepartmentID", "");
                Item2.AppendChild(DepartmentID2);

                //科室名称
                XmlElement DepartmentName2 = strXMLOUt.CreateNode("DepartmentName", "");
                Item2.AppendChild(DepartmentName2);

                //医师代码 
                XmlElement DoctorID2 = strXMLOUt.CreateNode("DoctorID", "");
                Item2.AppendChild(DoctorID2);
                //医师姓名 
                XmlElement DoctorName2 = strXMLOUt.CreateNode("DoctorName", "");
                Item2.AppendChild(DoctorName2);
                //处方号 
                XmlElement RecipeNO2 = strXMLOUt.CreateNode("RecipeNO", "");
                Item2.AppendChild(RecipeNO2);
                //处方顺序号 
                XmlElement RecipeSEQ2 = strXMLOUt.CreateNode("RecipeSEQ", "");
                Item2.AppendChild(RecipeSEQ2);
                //就诊日期 
                XmlElement SeeTime2 = strXMLOUt.CreateNode("SeeTime", "");
                Item2.AppendChild(SeeTime2);
                //费用合计 
                XmlElement TotalCost2 = strXMLOUt.CreateNode("TotalCost", "");
                Item2.AppendChild(TotalCost2);
                List1.AppendChild(Item2);
                strXMLOUt.SetNodeValue("response", List1);
            }
            // Logs the request and the final reply text on every path, as GetHMD does.
            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：QueryToPayRegList" + "入参：" + strXML + "出参：" + strXMLOUt.GetXmlString(), "接口出入参", "Log");
            return strXMLOUt.GetXmlString();
        }
        #endregion

        #region 查询待缴费处方列表信息
        /// <summary>
        /// Lists the uncharged prescriptions of one registration for one patient, one Item per
        /// presc_no. Each Item combines patient details from pat_card_memo with doctor, department,
        /// date, charge type and Fee from a grouped query. No rows or an exception give ResultCode
        /// -1 and one all-empty Item.
        /// </summary>
        [WebMethod(Description = "查询待缴费处方列表信息")]
        public string QueryToPayList(string strXML)
        {
            SystemModel.DisposeModel.ToXML strXMLOUt = new SystemModel.DisposeModel.ToXML();
            strXMLOUt.CreatXml();
            try
            {
                SystemModel.DisposeModel.ToXML strObj = new SystemModel.DisposeModel.ToXML();
                strObj.CreatXml(strXML);
                string TransCode = strObj.GetFirstValue("Request/TransCode");
                // RegisterNO is compared with clinic_master.CLINIC_NO, the value that
                // QueryToPayRegList returns as RegFlow.
                string RegisterNO = strObj.GetFirstValue("Request/RegisterNO");
                string PatientID = strObj.GetFirstValue("Request/PatientID");
                string UserID = strObj.GetFirstValue("Request/UserID");

                // Groups by presc_no: CHARGES is summed over the joined outp_orders_costs lines,
                // and MAX yields one value per group for each other column. The item_class filter
                // sits in the ON clause, so a line whose only costs are class 'A' or 'B' still
                // appears, with NULL cost columns that SUM ignores. The WHERE on c.patient_id and
                // c.CLINIC_NO drops rows with no clinic_master match, so that left join behaves as
                // an inner join.
                string StrSql = @"select presc_no,max(a.visit_date) visit_date,max(ORDERED_BY_DEPT) ORDERED_BY_DEPT,max(d.dept_name) DEPT_NAME,
                            MAX(ORDERED_BY_DOCTOR) ORDERED_BY_DOCTOR,SUM(CHARGES) CHARGES,MAX(CHARGE_TYPE) CHARGE_TYPE
                              from outp_presc_t a
                              left join outp_orders_costs b
                                on (a.visit_no = b.visit_no and a.serial_no = b.serial_no and
                                   a.visit_date = b.visit_date and a.drug_code = b.item_code and
                                   a.order_no = b.order_no and b.item_class <> 'A' and b.item_class <> 'B')
                              left join clinic_master c
                                on (a.visit_date = c.visit_date and a.visit_no = c.visit_no)
                              left join dept_dict d
                                on (b.ordered_by_dept = d.dept_code)
                             where c.patient_id = '" + EscapeSqlLiteral(PatientID) + @"'
                               and c.CLINIC_NO = '" + EscapeSqlLiteral(RegisterNO) + "' AND a.charge_indicator = '0' group by presc_no";
                // A null table and zero rows both lead to the no-data branch.
                DataTable gdt = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(StrSql);
                //查询到了数据
                if (gdt != null && gdt.Rows.Count > 0)
                {
                    // Patient details are the same for every Item, so pat_card_memo is read once
                    // before the loop.
                    string strsql1 = "select  * from   pat_card_memo  where  patient_id='" + EscapeSqlLiteral(PatientID) + "'";
                    DataTable gdt1 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strsql1);
                    // When the patient has no pat_card_memo row, a blank row is added. The Rows[0]
                    // reads below then return DBNull, which becomes empty text instead of
                    // throwing.
                    if (gdt1.Rows.Count == 0) gdt1.Rows.Add(gdt1.NewRow());
                    XmlElement ResultCode = strXMLOUt.CreateNode("ResultCode", "0");
                    strXMLOUt.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = strXMLOUt.CreateNode("ErrorMsg", "成功查询待缴费挂号列表信息！");
                    strXMLOUt.SetNodeValue("response", ErrorMsg);
                    //创建父节点
                    XmlElement List = strXMLOUt.CreateNode("List");

                    for (int i = 0; i < gdt.Rows.Count; i++)
                    {
                        //创建子节点
                        XmlElement Item = strXMLOUt.CreateNode("Item");
                        //病人姓名
                        XmlElement PatientName = strXMLOUt.CreateNode("PatientName", gdt1.Rows[0]["NAME"].ToString());
                        Item.AppendChild(PatientName);
                        //病人性别
                        XmlElement PatientSexID = strXMLOUt.CreateNode("PatientSexID", gdt1.Rows[0]["SEX"].ToString());
                        Item.AppendChild(PatientSexID);
                        //病人出生日期 
                        XmlElement Birthday = strXMLOUt.CreateNode("Birthday", gdt1.Rows[0]["DATE_OF_BIRTH"].ToString().Length == 0 ? "" : DateTime.Parse(gdt1.Rows[0]["DATE_OF_BIRTH"].ToString()).ToString("yyyy-MM-dd"));
                        // Birthday above is parsed only when DATE_OF_BIRTH has text. The blank-row
                        // case gives "" and skips DateTime.Parse, which would reject it.
                        Item.AppendChild(Birthday);
                        //处方序列号
                        XmlElement RecipeSEQ = strXMLOUt.CreateNode("RecipeSEQ", gdt.Rows[i]["presc_no"].ToString());
                        Item.AppendChild(RecipeSEQ);
                        ////医生代码
                        XmlElement DoctorID = strXMLOUt.CreateNode("DoctorID", gdt.Rows[i]["ORDERED_BY_DOCTOR"].ToString());
                        // DoctorID and DoctorName below both carry ORDERED_BY_DOCTOR; unlike
                        // QueryToPayRegList, no STAFF_DICT lookup is made.
                        Item.AppendChild(DoctorID);
                        //医生姓名 
                        XmlElement DoctorName = strXMLOUt.CreateNode("DoctorName", gdt.Rows[i]["ORDERED_BY_DOCTOR"].ToString());
                        Item.AppendChild(DoctorName);
                        //科室代码 
                        XmlElement DeptID = strXMLOUt.CreateNode("DeptID", gdt.Rows[i]["ORDERED_BY_DEPT"].ToString());
                        Item.AppendChild(DeptID);
                        //科室名称
                        XmlElement DeptName = strXMLOUt.CreateNode("DeptName", gdt.Rows[i]["DEPT_NAME"].ToString());
                        Item.AppendChild(DeptName);
                        //门诊号 
                        XmlElement SeeID = strXMLOUt.CreateNode("SeeID", "");
                        // SeeID and, further down, Diagnosis are always sent as empty elements.
                        Item.AppendChild(SeeID);

                        //病人身份证
                        XmlElement IDCardNO = strXMLOUt.CreateNode("IDCardNO", gdt1.Rows[0]["ID_NO"].ToString());
                        Item.AppendChild(IDCardNO);

                        //联系方式
                        XmlElement TEL = strXMLOUt.CreateNode("TEL", gdt1.Rows[0]["PHONE_NUMBER"].ToString());
                        Item.AppendChild(TEL);

                        //病人就诊日期
                        XmlElement PresDate = strXMLOUt.CreateNode("PresDate", DateTime.Parse(gdt.Rows[i]["visit_date"].ToString()).ToString("yyyy-MM-dd"));
                        // visit_date is the group's MAX, parsed from its text and cut to
                        // yyyy-MM-dd. A NULL value gives empty text, which Parse rejects, ending
                        // in the catch.
                        Item.AppendChild(PresDate);

                        //医保类型
                        XmlElement MedicalType = strXMLOUt.CreateNode("MedicalType", gdt.Rows[i]["CHARGE_TYPE"].ToString());
                        Item.AppendChild(MedicalType);

                        //诊断
                        XmlElement Diagnosis = strXMLOUt.CreateNode("Diagnosis", "");
                        Item.AppendChild(Diagnosis);

                        //处方费用
                        XmlElement Fee = strXMLOUt.CreateNode("Fee", gdt.Rows[i]["CHARGES"].ToString());
                        // Fee is the summed CHARGES text exactly as returned; unlike TotalCost in
                        // QueryToPayRegList, it is not rounded.
                        Item.AppendChild(Fee);

                        List.AppendChild(Item);

                    }
                    // List is attached to response only here, after every Item is built. An
                    // exception inside the loop therefore leaves it unattached, and the catch adds
                    // its own placeholder List.
                    strXMLOUt.SetNodeValue("response", List);
                }
                //没有查询到数据
                else
                {
                    // No prescriptions: the same -1 reply shape as in QueryToPayRegList, with one
                    // Item whose field elements are all empty.
                    XmlElement ResultCode = strXMLOUt.CreateNode("ResultCode", "-1");
                    strXMLOUt.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = strXMLOUt.CreateNode("ErrorMsg", "查询待缴费挂号列表信息失败！");
                    strXMLOUt.SetNodeValue("response", ErrorMsg);

                    //创建父节点
                    XmlElement List = strXMLOUt.CreateNode("List");
                    XmlElement Item = strXMLOUt.CreateNode("Item");
                    //病人姓名
                    XmlElement PatientName = strXMLOUt.CreateNode("PatientName", "");
                    Item.AppendChild(PatientName);
                    //病人性别
                    XmlElement PatientSexID = strXMLOUt.CreateNode("PatientSexID", "");
                    Item.AppendChild(PatientSexID);
                    //病人出生日期 
                    XmlElement Birthday = strXMLOUt.CreateNode("Birthday", "");
                    Item.AppendChild(Birthday);
                    //处方序列号
                    XmlElement RecipeSEQ = strXMLOUt.CreateNode("RecipeSEQ", "");
                    Item.AppendChild(RecipeSEQ);
                    ////医生代码
                    XmlElement DoctorID = strXMLOUt.CreateNode("DoctorID", "");
                    Item.AppendChild(DoctorID);
                    //医生姓名 
                    XmlElement DoctorName = strXMLOUt.CreateNode("DoctorName", "");
                    Item.AppendChild(DoctorName);
                    //科室代码 
                    XmlElement DeptID = strXMLOUt.CreateNode("DeptID", "");
                    Item.AppendChild(DeptID);
                    //科室名称
                    XmlElement DeptName = strXMLOUt.CreateNode("DeptName", "");
                    Item.AppendChild(DeptName);
                    //门诊号 
                    XmlElement SeeID = strXMLOUt.CreateNode("SeeID", "");
                    Item.AppendChild(SeeID);

                    //病人身份证
                    XmlElement IDCardNO = strXMLOUt.CreateNode("IDCardNO", "");
                    Item.AppendChild(IDCardNO);

                    //联系方式
                    XmlElement TEL = strXMLOUt.CreateNode("TEL", "");
                    Item.AppendChild(TEL);

                    //病人就诊日期
                    XmlElement PresDate = strXMLOUt.CreateNode("PresDate", "");
                    Item.AppendChild(PresDate);

                    //医保类型
                    XmlElement MedicalType = strXMLOUt.CreateNode("MedicalType", "");
                    Item.AppendChild(MedicalType);

                    //诊断
                    XmlElement Diagnosis = strXMLOUt.CreateNode("Diagnosis", "");
                    Item.AppendChild(Diagnosis);

                    //处方费用
                    XmlElement Fee = strXMLOUt.CreateNode("Fee", "");
                    Item.AppendChild(Fee);

                    List.AppendChild(Item);

                    strXMLOUt.SetNodeValue("response", List);
                }
            }
            catch (Exception ee)
            {
                // The exception path mirrors the no-data branch and adds the exception text to
                // ErrorMsg.
                XmlElement ResultCode = strXMLOUt.CreateNode("ResultCode", "-1");
                strXMLOUt.SetNodeValue("response", ResultCode);
                XmlElement ErrorMsg = strXMLOUt.CreateNode("ErrorMsg", "系统错误：" + ee.ToString());
                strXMLOUt.SetNodeValue("response", ErrorMsg);

                XmlElement List = strXMLOUt.CreateNode("List");
                XmlElement Item = strXMLOUt.CreateNode("Item");
                //病人姓名
                XmlElement PatientName = strXMLOUt.CreateNode("PatientName", "");
                Item.AppendChild(PatientName);
                //病人性别
                XmlElement PatientSexID = strXMLOUt.CreateNode("PatientSexID", "");
                Item.AppendChild(PatientSexID);
                //病人出生日期 
                XmlElement Birthday = strXMLOUt.CreateNode("Birthday", "");
                Item.AppendChild(Birthday);
                //处方序列号
                XmlElement RecipeSEQ = strXMLOUt.CreateNode("RecipeSEQ", "");
                Item.AppendChild(RecipeSEQ);
                ////医生代码
                XmlElement DoctorID = strXMLOUt.CreateNode("DoctorID", "");
                Item.AppendChild(DoctorID);
                //医生姓名 
                XmlElement DoctorName = strXMLOUt.CreateNode("DoctorName", "");
                Item.AppendChild(DoctorName);
                //科室代码 
                XmlElement DeptID = strXMLOUt.CreateNode("DeptID", "");
                Item.AppendChild(DeptID);
                //科室名称
                XmlElement DeptName = strXMLOUt.CreateNode("DeptName", "");
                Item.AppendChild(DeptName);
                //门诊号 
                XmlElement SeeID = strXMLOUt.CreateNode("SeeID", "");
                Item.AppendChild(SeeID);

                //病人身份证
                XmlElement IDCardNO = strXMLOUt.CreateNode("IDCardNO", "");
                Item.AppendChild(IDCardNO);

                //联系方式
                XmlElement TEL = strXMLOUt.CreateNode("TEL", "");
                Item.AppendChild(TEL);

                //病人就诊日期
                XmlElement PresDate = strXMLOUt.CreateNode("PresDate", "");
                Item.AppendChild(PresDate);

                //医保类型
                XmlElement MedicalType = strXMLOUt.CreateNode("MedicalType", "");
                Item.AppendChild(MedicalType);

                //诊断
                XmlElement Diagnosis = strXMLOUt.CreateNode("Diagnosis", "");
                Item.AppendChild(Diagnosis);

                //处方费用
                XmlElement Fee = strXMLOUt.CreateNode("Fee", "");
                Item.AppendChild(Fee);

                List.AppendChild(Item);

                strXMLOUt.SetNodeValue("response", List);
            }
            // Logs the raw request and the final reply on every path, after either the try or the
            // catch.
            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：QueryToPayList" + "入参：" + strXML + "出参：" + strXMLOUt.GetXmlString(), "接口出入参", "Log");
            return strXMLOUt.GetXmlString();
        }
        #endregion

    }
}
