/*
 * Serves five SOAP web methods of the PortForm service. One lists a patient's outpatient
 * prepayment deposits, and four answer self-service registration queries for clinic types, first-
 * and second-level departments and schedule shifts. Each method loads the request XML into one
 * ToXML instance and reads fields by path; most place those values, passed through
 * EscapeSqlLiteral, inside quoted SQL literals and run the SQL with ToOracle.ExecuteSqlToDT. The
 * reply is built in a second ToXML created before the try, so ResultCode, ErrorMsg and List are
 * set under response on the success, empty-result and exception paths alike. Every method then
 * logs request and reply through AddLog.AddTxt and returns the reply string.
 */
using Oracle.ManagedDataAccess.Client;
using SystemModel.DisposeModel;
using System.Collections.Generic;
using System.Web.Services;
using System;
using System.Data;
using System.ComponentModel;
using System.Xml;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        #region  门诊预交金接口
        /// <summary>
        /// Returns the 交款 deposit rows for one PatientID between StartDate and EndDate. ResultCode
        /// is 0 with one Item per row, or -1 with a single blank Item when nothing matched or an
        /// exception was thrown.
        /// </summary>
        [WebMethod(Description = "查询门诊充值记录<诊疗卡>")]
        public string QueryPrePayRecord(string strXML)
        {
            // The reply document exists before the try, so the catch block can still fill it and
            // the method returns XML on every path instead of letting the exception escape.
            ToXML xml = new ToXML();
            xml.CreatXml();
            try
            {
                // The request is loaded inside the try, so any exception while reading it is
                // reported through the catch as a -1 reply carrying the exception text.
                ToXML sxml = new ToXML();
                sxml.CreatXml(strXML);
                //事务类型
                string TransCode = sxml.GetFirstValue("Request/TransCode");
                //患者编码
                string PatientID = sxml.GetFirstValue("Request/PatientID");
                //开始时间
                string StartDate = sxml.GetFirstValue("Request/StartDate");
                //结束时间
                string EndDate = sxml.GetFirstValue("Request/EndDate");
                //操作员
                string UserID = sxml.GetFirstValue("Request/UserID");


                // The fixed time and the mask are appended to each date, so StartDate and EndDate
                // must arrive as yyyy-MM-dd. The bounds are whole days: with both dates set to the
                // same day, every deposit from 00:00:00 through 23:59:59 of that day qualifies.
                // Only rows whose TRANSACT_TYPE is 交款 are returned.
                string sql = "SELECT * FROM prepayment_rcpt  WHERE PATIENT_ID='" + EscapeSqlLiteral(PatientID) + "' AND TRANSACT_TYPE='交款' and transact_date>=to_date('" + EscapeSqlLiteral(StartDate) + " 00:00:00','yyyy-MM-dd hh24:mi:ss')"
                             + @"
                                  and transact_date<= to_date('" + EscapeSqlLiteral(EndDate) + " 23:59:59', 'yyyy-MM-dd hh24:mi:ss')";
                // A null table and a table with zero rows are both treated as no data by the check
                // below.
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                // A patient with no deposits in the range gets ResultCode -1, the same code as an
                // exception. Only the ErrorMsg text tells the two apart.
                if (dt != null && dt.Rows.Count > 0)
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "0");
                    xml.SetNodeValue("response", ResultCode);

                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "门诊充值记录查询成功！");
                    xml.SetNodeValue("response", ErrorMsg);

                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    // Items follow the row order of the result. The SQL has no ORDER BY, so that
                    // order is not guaranteed to be chronological.
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i];
                        // Each Item takes TranSerialNO from RCPT_NO, PayTypeName from PAY_WAY,
                        // Amount from AMOUNT and UserID from OPERATOR_NO. TranTime formats the
                        // date column as a string and parses it back with DateTime.Parse under the
                        // current culture, then rewrites it as yyyy-MM-dd HH:mm:ss. A null date
                        // becomes an empty string, which fails to parse and sends the whole call
                        // to the catch.
                        XmlElement eleItem = xml.CreateNode("Item", null);

                        //流水号
                        XmlElement TranSerialNO = xml.CreateNode("TranSerialNO", row["RCPT_NO"].ToString() + ""); eleItem.AppendChild(TranSerialNO);
                        //充值时间
                        XmlElement TranTime = xml.CreateNode("TranTime", "" + (DateTime.Parse(row["transact_date"].ToString()).ToString("yyyy-MM-dd HH:mm:ss")) + ""); eleItem.AppendChild(TranTime);
                        //充值方式名称
                        XmlElement PayTypeName = xml.CreateNode("PayTypeName", "" + row["PAY_WAY"].ToString() + ""); eleItem.AppendChild(PayTypeName);
                        //充值金额
                        XmlElement Amount = xml.CreateNode("Amount", "" + row["AMOUNT"].ToString() + ""); eleItem.AppendChild(Amount);
                        //操作员代码
                        XmlElement UserID1 = xml.CreateNode("UserID", "" + row["OPERATOR_NO"].ToString() + ""); eleItem.AppendChild(UserID1);
                        eleList.AppendChild(eleItem);
                    }
                    // The List is handed over only after every row's Item is appended. It follows
                    // ResultCode and ErrorMsg, the same order the other branches use.
                    xml.SetNodeValue("response", eleList);
                }
                else
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                    xml.SetNodeValue("response", ResultCode);

                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "门诊充值记录查询失败！");
                    xml.SetNodeValue("response", ErrorMsg);

                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    // Placeholder Item with the same five child elements as a real row, all empty,
                    // so a client parsing List/Item finds the same structure on failure as on
                    // success.
                    XmlElement eleItem = xml.CreateNode("Item", null);

                    //流水号
                    XmlElement TranSerialNO = xml.CreateNode("TranSerialNO", ""); eleItem.AppendChild(TranSerialNO);
                    //充值时间
                    XmlElement TranTime = xml.CreateNode("TranTime", ""); eleItem.AppendChild(TranTime);
                    //充值方式名称
                    XmlElement PayTypeName = xml.CreateNode("PayTypeName", ""); eleItem.AppendChild(PayTypeName);
                    //充值金额
                    XmlElement Amount = xml.CreateNode("Amount", ""); eleItem.AppendChild(Amount);
                    //操作员代码
                    XmlElement UserID1 = xml.CreateNode("UserID", ""); eleItem.AppendChild(UserID1);
                    eleList.AppendChild(eleItem);
                    xml.SetNodeValue("response", eleList);
                }

            }
            catch (Exception ex)
            {
                //返回结果码
                XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                xml.SetNodeValue("response", ResultCode);

                //返回信息
                XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "系统异常：" + ex);
                // Concatenating ex calls Exception.ToString(), so ErrorMsg carries the exception
                // type, message and stack trace, not only Message.
                xml.SetNodeValue("response", ErrorMsg);

                //LIST
                XmlElement eleList = xml.CreateNode("List", null);
                XmlElement eleItem = xml.CreateNode("Item", null);

                //流水号
                XmlElement TranSerialNO = xml.CreateNode("TranSerialNO", ""); eleItem.AppendChild(TranSerialNO);
                //充值时间
                XmlElement TranTime = xml.CreateNode("TranTime", ""); eleItem.AppendChild(TranTime);
                //充值方式名称
                XmlElement PayTypeName = xml.CreateNode("PayTypeName", ""); eleItem.AppendChild(PayTypeName);
                //充值金额
                XmlElement Amount = xml.CreateNode("Amount", ""); eleItem.AppendChild(Amount);
                //操作员代码
                XmlElement UserID1 = xml.CreateNode("UserID", ""); eleItem.AppendChild(UserID1);
                eleList.AppendChild(eleItem);
                xml.SetNodeValue("response", eleList);
            }
            // Sits after the try/catch, so success, empty and exception replies are all logged
            // together with the raw request. GetXmlString is called here and again for the return
            // value.
            AddLog.AddTxt("接口名称：QueryPrePayRecord入参：" + strXML + "出参：" + xml.GetXmlString(), "接口出入参", "Log");
            return xml.GetXmlString();
        }
        #endregion

        #region 自助挂号机接口

        #region 查询挂号类别
        /// <summary>
        /// Lists the clinic types scheduled on Date for one Department, each with a fee summed from
        /// the price list. ResultCode is -1 with a blank Item when no type is scheduled or an
        /// exception occurs.
        /// </summary>
        [WebMethod(Description = "查询挂号类别")]
        public string QueryRegType(string strXML)
        {
            ToXML xml = new ToXML();
            xml.CreatXml();
            try
            {
                ToXML sxml = new ToXML();
                sxml.CreatXml(strXML);
                //交易类型
                string TransCode = sxml.GetFirstValue("Request/TransCode");
                //操作员
                string UserID = sxml.GetFirstValue("Request/UserID");
                //挂号日期
                string Date = sxml.GetFirstValue("Request/Date");
                //科室编码
                string Department = sxml.GetFirstValue("Request/Department");
                // Date is matched with the Oracle mask yyyy-mm-dd. DISTINCT leaves one row per
                // clinic type even when several schedule rows share it on that day.
                string sql = @"select  distinct CLINIC_TYPE from  V_STAFF_DICT_DR WHERE CLINIC_DATE=TO_DATE('" + EscapeSqlLiteral(Date) + @"','yyyy-mm-dd') and dept_code='" + EscapeSqlLiteral(Department) + "'";
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);

                if (dt != null && dt.Rows.Count > 0)
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "0");
                    xml.SetNodeValue("response", ResultCode);
                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "查询挂号类别成功！");
                    xml.SetNodeValue("response", ErrorMsg);
                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i];
                        //类型名称
                        string TypeName = row["CLINIC_TYPE"].ToString();
                        // TypeID is always empty, so a client can identify a type only by
                        // TypeName.
                        XmlElement eleItem = xml.CreateNode("Item", null);
                        XmlElement TypeID = xml.CreateNode("TypeID", "");
                        eleItem.AppendChild(TypeID);
                        //类型名称
                        XmlElement TypeName1 = xml.CreateNode("TypeName", "" + TypeName + "");
                        eleItem.AppendChild(TypeName1);

                        // Runs one extra query per clinic type, so a day with N types costs N+1
                        // database calls. The LEFT JOIN keeps setting rows without a matching
                        // price item; their null price is ignored by SUM. Example: a type with
                        // price items of 10 and 2 gets Cost 12. The lowercase clinic_type column
                        // name still resolves, because a DataRow lookup falls back to a
                        // case-insensitive match.
                        string sql2 = @"SELECT  sum(B.price) price FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(row["clinic_type"].ToString()) + @"' and stop_date is null";
                        DataTable dt2 = ToOracle.ExecuteSqlToDT(sql2);
                        // An aggregate without GROUP BY returns exactly one row even when no
                        // setting matches. In that case price is DBNull, which concatenates as an
                        // empty string, so Cost comes back empty rather than 0.00. The 0.00 branch
                        // is reached only when the helper returns null.
                        if (dt2 != null && dt2.Rows.Count > 0)
                        {
                            XmlElement Cost = xml.CreateNode("Cost", "" + dt2.Rows[0]["price"] + "");
                            eleItem.AppendChild(Cost);
                        }
                        else
                        {
                            //挂号费用
                            XmlElement Cost = xml.CreateNode("Cost", "" + "0.00" + "");
                            eleItem.AppendChild(Cost);
                        }
                        //预约挂号看二级挂号科室
                        XmlElement ReglevlValid = xml.CreateNode("ReglevlValid", "" + 1 + "");
                        // ReglevlValid is the constant 1 for every clinic type, independent of the
                        // query results.
                        eleItem.AppendChild(ReglevlValid);
                        eleList.AppendChild(eleItem);
                    }
                    xml.SetNodeValue("response", eleList);
                }
                else
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                    xml.SetNodeValue("response", ResultCode);
                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "当前日期下没有查询到挂号类别！");
                    // Both a null table and zero rows are reported as no clinic types for the
                    // date. Exceptions use the catch below instead.
                    xml.SetNodeValue("response", ErrorMsg);
                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    XmlElement eleItem = xml.CreateNode("Item", null);
                    //ID
                    XmlElement TypeID = xml.CreateNode("TypeID", ""); eleItem.AppendChild(TypeID);
                    //类型名称
                    XmlElement TypeName1 = xml.CreateNode("TypeName", ""); eleItem.AppendChild(TypeName1);
                    //挂号费用
                    XmlElement Cost = xml.CreateNode("Cost", ""); eleItem.AppendChild(Cost);
                    //预约挂号看二级挂号科室
                    XmlElement ReglevlValid = xml.CreateNode("ReglevlValid", ""); eleItem.AppendChild(ReglevlValid);
                    eleList.AppendChild(eleItem);
                    xml.SetNodeValue("response", eleList);
                }

            }
            catch (Exception ex)
            {
                //返回结果码
                XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                xml.SetNodeValue("response", ResultCode);
                //返回信息
                XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "系统错误：" + ex);
                // As in the deposit query, ex is concatenated in full, so the message includes the
                // stack trace.
                xml.SetNodeValue("response", ErrorMsg);
                //LIST
                XmlElement eleList = xml.CreateNode("List", null);
                XmlElement eleItem = xml.CreateNode("Item", null);
                //ID
                XmlElement TypeID = xml.CreateNode("TypeID", ""); eleItem.AppendChild(TypeID);
                //类型名称
                XmlElement TypeName1 = xml.CreateNode("TypeName", ""); eleItem.AppendChild(TypeName1);
                //挂号费用
                XmlElement Cost = xml.CreateNode("Cost", ""); eleItem.AppendChild(Cost);
                //预约挂号看二级挂号科室
                XmlElement ReglevlValid = xml.CreateNode("ReglevlValid", ""); eleItem.AppendChild(ReglevlValid);
                eleList.AppendChild(eleItem);
                xml.SetNodeValue("response", eleList);
            }
            // Logs the request and reply for every path of QueryRegType.
            AddLog.AddTxt("接口名称：QueryRegType入参：" + strXML + "出参：" + xml.GetXmlString(), "接口出入参", "Log");
            return xml.GetXmlString();
        }
        #endregion

        #region 查询一级挂号科室
        /// <summary>
        /// Lists the departments scheduled on Date, ordered by rank. ResultCode is -1 with a blank
        /// Item when none are found or an exception occurs.
        /// </summary>
        [WebMethod(Description = "查询一级挂号科室")]
        public string QueryDepartmentLevelOneList(string strXML)
        {
            ToXML xml = new ToXML();
            xml.CreatXml();
            try
            {
                ToXML sxml = new ToXML();
                sxml.CreatXml(strXML);
                //交易类型
                string TransCode = sxml.GetFirstValue("Request/TransCode");
                //分诊日期
                string Date = sxml.GetFirstValue("Request/Date");
                //挂号类型
                string RegTypeID = sxml.GetFirstValue("Request/RegTypeID");
                //操作员
                string UserID = sxml.GetFirstValue("Request/UserID");
                // Only Date restricts the rows. DISTINCT spans code, name and rank, so a code
                // repeats if it appears with different names or ranks. Ascending DEPT_RANK puts
                // null ranks last under Oracle's default ordering.
                string sql = @"select  DISTINCT DEPT_CODE,DEPT_NAME,DEPT_RANK   from  V_STAFF_DICT_DR WHERE 
                                  CLINIC_DATE=TO_DATE('" + EscapeSqlLiteral(Date) + @"','yyyy-mm-dd')  order by  DEPT_RANK";
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                if (dt != null && dt.Rows.Count > 0)
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "0");
                    xml.SetNodeValue("response", ResultCode);

                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "一级挂号科室查询成功！");
                    xml.SetNodeValue("response", ErrorMsg);

                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i];
                        XmlElement eleItem = xml.CreateNode("Item", null);
                        //科室代码
                        XmlElement DepartmentID = xml.CreateNode("DepartmentID", row["DEPT_CODE"].ToString());
                        eleItem.AppendChild(DepartmentID);
                        //科室名称
                        XmlElement DepartmentName = xml.CreateNode("DepartmentName", row["DEPT_NAME"].ToString());
                        eleItem.AppendChild(DepartmentName);
                        //挂号费用
                        XmlElement Cost = xml.CreateNode("Cost", "0.00");
                        // Cost is fixed at 0.00 for every department. IsEndPoint and
                        // IsChooseDoctor are left empty.
                        eleItem.AppendChild(Cost);
                        //是否为终点科室
                        XmlElement IsEndPoint = xml.CreateNode("IsEndPoint", "");
                        eleItem.AppendChild(IsEndPoint);
                        //是否可以选择医生
                        XmlElement IsChooseDoctor = xml.CreateNode("IsChooseDoctor", "");
                        eleItem.AppendChild(IsChooseDoctor);
                        eleList.AppendChild(eleItem);
                    }
                    // The List holds one Item per distinct department row, in DEPT_RANK order.
                    xml.SetNodeValue("response", eleList);
                }
                else
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                    xml.SetNodeValue("response", ResultCode);
                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "一级挂号科室查询失败！");
                    xml.SetNodeValue("response", ErrorMsg);
                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    XmlElement eleItem = xml.CreateNode("Item", null);
                    //科室代码
                    XmlElement DepartmentID = xml.CreateNode("DepartmentID", ""); eleItem.AppendChild(DepartmentID);
                    //科室名称
                    XmlElement DepartmentName = xml.CreateNode("DepartmentName", ""); eleItem.AppendChild(DepartmentName);
                    //挂号费用
                    XmlElement Cost = xml.CreateNode("Cost", ""); eleItem.AppendChild(Cost);
                    //是否为终点科室
                    XmlElement IsEndPoint = xml.CreateNode("IsEndPoint", ""); eleItem.AppendChild(IsEndPoint);
                    //是否可以选择医生
                    XmlElement IsChooseDoctor = xml.CreateNode("IsChooseDoctor", ""); eleItem.AppendChild(IsChooseDoctor);
                    eleList.AppendChild(eleItem);
                    // Covers both a null table and an empty result for the requested date.
                    xml.SetNodeValue("response", eleList);
                }

            }
            catch (Exception)
            {
                //返回结果码
                XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                // The exception is discarded. This reply is byte-for-byte the same as the
                // empty-result reply, so neither the caller nor the log can tell a database error
                // from a day with no departments.
                xml.SetNodeValue("response", ResultCode);
                //返回信息
                XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "一级挂号科室查询失败！");
                xml.SetNodeValue("response", ErrorMsg);
                //LIST
                XmlElement eleList = xml.CreateNode("List", null);
                XmlElement eleItem = xml.CreateNode("Item", null);
                //科室代码
                XmlElement DepartmentID = xml.CreateNode("DepartmentID", ""); eleItem.AppendChild(DepartmentID);
                //科室名称
                XmlElement DepartmentName = xml.CreateNode("DepartmentName", ""); eleItem.AppendChild(DepartmentName);
                //挂号费用
                XmlElement Cost = xml.CreateNode("Cost", ""); eleItem.AppendChild(Cost);
                //是否为终点科室
                XmlElement IsEndPoint = xml.CreateNode("IsEndPoint", ""); eleItem.AppendChild(IsEndPoint);
                //是否可以选择医生
                XmlElement IsChooseDoctor = xml.CreateNode("IsChooseDoctor", ""); eleItem.AppendChild(IsChooseDoctor);
                eleList.AppendChild(eleItem);
                xml.SetNodeValue("response", eleList);
            }
            // Logs the request and reply for every path of QueryDepartmentLevelOneList.
            AddLog.AddTxt("接口名称：QueryDepartmentLevelOneList入参：" + strXML + "出参：" + xml.GetXmlString(), "接口出入参", "Log");
            return xml.GetXmlString();
        }
        #endregion

        #region 查询二级挂号科室
        /// <summary>
        /// Answers the second-level department query with ResultCode and a List whose Item fields
        /// are all empty. The database is consulted only for its current date.
        /// </summary>
        [WebMethod(Description = "查询二级挂号科室")]
        public string QueryDepartmentLevelTwoList(string strXML)
        {
            ToXML xml = new ToXML();
            xml.CreatXml();
            try
            {
                ToXML sxml = new ToXML();
                // These paths start with lowercase request. XPath matching is case-sensitive, so
                // the values are found only if the incoming root element is spelled exactly that
                // way.
                sxml.CreatXml(strXML);
                //交易类型
                string TransCode = sxml.GetFirstValue("request/TransCode");
                //分诊日期
                string Date = sxml.GetFirstValue("request/Date");
                //一级科室
                string DepartmentCode1 = sxml.GetFirstValue("request/DepartmentCode1");
                //操作员
                string UserID = sxml.GetFirstValue("request/UserID");
                // Reads the database date from dual, which yields one row. On success the loop
                // below therefore produces exactly one Item, and none of its fields is filled from
                // that row.
                string sql = @"select  sysdate as systemdate from dual";
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                // Reaching the else branch requires the helper to return null or no rows for the
                // dual query.
                if (dt != null && dt.Rows.Count > 0)
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "0");
                    xml.SetNodeValue("response", ResultCode);

                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "二级挂号科室查询成功！");
                    xml.SetNodeValue("response", ErrorMsg);

                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[0];
                        XmlElement eleItem = xml.CreateNode("Item", null);
                        //科室代码
                        XmlElement DepartmentID = xml.CreateNode("DepartmentID", ""); eleItem.AppendChild(DepartmentID);
                        //科室名称
                        XmlElement DepartmentName = xml.CreateNode("DepartmentName", ""); eleItem.AppendChild(DepartmentName);
                        //挂号费用
                        XmlElement Cost = xml.CreateNode("Cost", ""); eleItem.AppendChild(Cost);
                        //是否为终点科室
                        XmlElement IsEndPoint = xml.CreateNode("IsEndPoint", ""); eleItem.AppendChild(IsEndPoint);
                        //是否可以选择医生
                        XmlElement IsChooseDoctor = xml.CreateNode("IsChooseDoctor", ""); eleItem.AppendChild(IsChooseDoctor);
                        eleList.AppendChild(eleItem);
                    }
                    // ResultCode 0 here means the database answered, not that any department data
                    // was found.
                    xml.SetNodeValue("response", eleList);
                }
                else
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                    xml.SetNodeValue("response", ResultCode);
                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "二级挂号科室查询失败！");
                    xml.SetNodeValue("response", ErrorMsg);
                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    XmlElement eleItem = xml.CreateNode("Item", null);
                    //科室代码
                    XmlElement DepartmentID = xml.CreateNode("DepartmentID", ""); eleItem.AppendChild(DepartmentID);
                    //科室名称
                    XmlElement DepartmentName = xml.CreateNode("DepartmentName", ""); eleItem.AppendChild(DepartmentName);
                    //挂号费用
                    XmlElement Cost = xml.CreateNode("Cost", ""); eleItem.AppendChild(Cost);
                    //是否为终点科室
                    XmlElement IsEndPoint = xml.CreateNode("IsEndPoint", ""); eleItem.AppendChild(IsEndPoint);
                    //是否可以选择医生
                    XmlElement IsChooseDoctor = xml.CreateNode("IsChooseDoctor", ""); eleItem.AppendChild(IsChooseDoctor);
                    eleList.AppendChild(eleItem);
                    xml.SetNodeValue("response", eleList);
                }

            }
            catch (Exception)
            {
                //返回结果码
                XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                // Like the first-level query, the exception is dropped and the reply matches the
                // no-data reply exactly.
                xml.SetNodeValue("response", ResultCode);
                //返回信息
                XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "二级挂号科室查询失败！");
                xml.SetNodeValue("response", ErrorMsg);
                //LIST
                XmlElement eleList = xml.CreateNode("List", null);
                XmlElement eleItem = xml.CreateNode("Item", null);
                //科室代码
                XmlElement DepartmentID = xml.CreateNode("DepartmentID", ""); eleItem.AppendChild(DepartmentID);
                //科室名称
                XmlElement DepartmentName = xml.CreateNode("DepartmentName", ""); eleItem.AppendChild(DepartmentName);
                //挂号费用
                XmlElement Cost = xml.CreateNode("Cost", ""); eleItem.AppendChild(Cost);
                //是否为终点科室
                XmlElement IsEndPoint = xml.CreateNode("IsEndPoint", ""); eleItem.AppendChild(IsEndPoint);
                //是否可以选择医生
                XmlElement IsChooseDoctor = xml.CreateNode("IsChooseDoctor", ""); eleItem.AppendChild(IsChooseDoctor);
                eleList.AppendChild(eleItem);
                xml.SetNodeValue("response", eleList);
            }
            // Logs the request and reply for every path of QueryDepartmentLevelTwoList.
            AddLog.AddTxt("接口名称：QueryDepartmentLevelTwoList入参：" + strXML + "出参：" + xml.GetXmlString(), "接口出入参", "Log");
            return xml.GetXmlString();
        }
        #endregion

        #region 查询挂号班次
        /// <summary>
        /// Lists today's shift descriptions for one clinic type in a department or for a doctor.
        /// Each known shift is mapped to a numeric Code and fixed begin and end hours.
        /// </summary>
        [WebMethod(Description = "查询挂号班次")]
        public string QueryRegSchedule(string strXML)
        {
            ToXML xml = new ToXML();
            xml.CreatXml();
            try
            {
                ToXML sxml = new ToXML();
                sxml.CreatXml(strXML);
                //交易类型
                string TransCode = sxml.GetFirstValue("Request/TransCode");
                //科室或者专家代码
                string InCode = sxml.GetFirstValue("Request/InCode");
                //操作员
                string UserID = sxml.GetFirstValue("Request/UserID");
                //安排类型名称
                string TypeName = sxml.GetFirstValue("Request/TypeName");
                // Always looks at today: sysdate is turned into yyyy/mm/dd text and back, which
                // drops the time of day. CLINIC_DATE therefore matches only when stored at
                // midnight. No date is taken from the request. InCode is compared with both
                // DEPT_CODE and DOCTOR, so either a department code or a doctor value selects
                // rows.
                string sql = @"select  distinct time_desc   from  V_STAFF_DICT_DR WHERE  CLINIC_TYPE='" + EscapeSqlLiteral(TypeName) + "' and (DEPT_CODE='" + EscapeSqlLiteral(InCode) + "' OR  DOCTOR='" + EscapeSqlLiteral(InCode) + @"') and CLINIC_DATE=to_date(to_char(sysdate,'yyyy/mm/dd'),'yyyy/mm/dd')";
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);

                // Rows are counted before the switch filters them. A day that has only 停诊 rows
                // still counts as found.
                if (dt != null && dt.Rows.Count > 0)
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "0");
                    xml.SetNodeValue("response", ResultCode);

                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "查询挂号班次成功！");
                    xml.SetNodeValue("response", ErrorMsg);

                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = dt.Rows[i];
                        XmlElement eleItem = xml.CreateNode("Item", null);
                        //班次名称
                        XmlElement Name = xml.CreateNode("Name", "" + row["time_desc"].ToString() + "");
                        // On this path Name is appended before Code, whereas the placeholder Items
                        // below put Code before Name.
                        eleItem.AppendChild(Name);

                        // Maps each description to a code and hours. Empty or 空 gives 0 with no
                        // times; 昼夜 gives 1, 0:00 to 24:00; 上午 gives 2, 7:00 to 12:00; 白天 gives 3,
                        // 7:00 to 17:00; 下午 gives 4, 14:00 to 17:00. A null time_desc reads as an
                        // empty string and takes the first case.
                        switch (row["time_desc"].ToString())
                        {
                            case "":
                                //班次代码
                                XmlElement Code = xml.CreateNode("Code", "" + 0 + "");
                                eleItem.AppendChild(Code);
                                //开始时间
                                XmlElement BeginTime = xml.CreateNode("BeginTime", "");
                                eleItem.AppendChild(BeginTime);
                                //结束时间
                                XmlElement EndTime = xml.CreateNode("EndTime", "");
                                eleItem.AppendChild(EndTime);
                                eleList.AppendChild(eleItem);
                                break;
                            case "空":
                                //班次代码
                                XmlElement Code1 = xml.CreateNode("Code", "" + 0 + "");
                                eleItem.AppendChild(Code1);
                                //开始时间
                                XmlElement BeginTime1 = xml.CreateNode("BeginTime", "");
                                eleItem.AppendChild(BeginTime1);
                                //结束时间
                                XmlElement EndTime1 = xml.CreateNode("EndTime", "");
                                eleItem.AppendChild(EndTime1);
                                eleList.AppendChild(eleItem);
                                break;
                            case "昼夜":
                                //班次代码
                                XmlElement Code2 = xml.CreateNode("Code", "" + 1 + "");
                                eleItem.AppendChild(Code2);
                                //开始时间
                                XmlElement BeginTime2 = xml.CreateNode("BeginTime", "" + "0:00" + "");
                                eleItem.AppendChild(BeginTime2);
                                //结束时间
                                XmlElement EndTime2 = xml.CreateNode("EndTime", "" + "24:00" + "");
                                eleItem.AppendChild(EndTime2);
                                eleList.AppendChild(eleItem);
                                break;
                            case "上午":
                                //班次代码
                                XmlElement Code3 = xml.CreateNode("Code", "" + 2 + "");
                                eleItem.AppendChild(Code3);
                                //开始时间
                                XmlElement BeginTime3 = xml.CreateNode("BeginTime", "" + "7:00" + "");
                                eleItem.AppendChild(BeginTime3);
                                //结束时间
                                XmlElement EndTime3 = xml.CreateNode("EndTime", "" + "12:00" + "");
                                eleItem.AppendChild(EndTime3);
                                eleList.AppendChild(eleItem);
                                break;
                            case "白天":
                                //班次代码
                                XmlElement Code4 = xml.CreateNode("Code", "" + 3 + "");
                                eleItem.AppendChild(Code4);
                                //开始时间
                                XmlElement BeginTime4 = xml.CreateNode("BeginTime", "" + "7:00" + "");
                                eleItem.AppendChild(BeginTime4);
                                //结束时间
                                XmlElement EndTime4 = xml.CreateNode("EndTime", "" + "17:00" + "");
                                eleItem.AppendChild(EndTime4);
                                eleList.AppendChild(eleItem);
                                break;
                            case "下午":
                                //班次代码
                                XmlElement Code5 = xml.CreateNode("Code", "" + 4 + "");
                                eleItem.AppendChild(Code5);
                                //开始时间
                                XmlElement BeginTime5 = xml.CreateNode("BeginTime", "" + "14:00" + "");
                                eleItem.AppendChild(BeginTime5);
                                //结束时间
                                XmlElement EndTime5 = xml.CreateNode("EndTime", "" + "17:00" + "");
                                eleItem.AppendChild(EndTime5);
                                eleList.AppendChild(eleItem);
                                break;
                            // 停诊, and any description not listed above, creates an Item but never
                            // appends it. If every row ends here, the reply has ResultCode 0 and
                            // an empty List.
                            case "停诊":
                                break;
                        }


                    }
                    // The List is handed over after all rows, even when no Item was appended to
                    // it.
                    xml.SetNodeValue("response", eleList);
                }
                else
                {
                    //返回结果码
                    XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                    xml.SetNodeValue("response", ResultCode);

                    //返回信息
                    XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "查询挂号班次失败！");
                    // Reached when no schedule row exists today for that type and code, or the
                    // table is null.
                    xml.SetNodeValue("response", ErrorMsg);

                    //LIST
                    XmlElement eleList = xml.CreateNode("List", null);
                    XmlElement eleItem = xml.CreateNode("Item", null);
                    //班次代码
                    XmlElement Code = xml.CreateNode("Code", ""); eleItem.AppendChild(Code);
                    //班次名称
                    XmlElement Name = xml.CreateNode("Name", ""); eleItem.AppendChild(Name);
                    //开始时间
                    XmlElement BeginTime = xml.CreateNode("BeginTime", ""); eleItem.AppendChild(BeginTime);
                    //结束时间
                    XmlElement EndTime = xml.CreateNode("EndTime", ""); eleItem.AppendChild(EndTime);
                    eleList.AppendChild(eleItem);
                    xml.SetNodeValue("response", eleList);
                }

            }
            catch (Exception ex)
            {
                //返回结果码
                XmlElement ResultCode = xml.CreateNode("ResultCode", "-1");
                xml.SetNodeValue("response", ResultCode);

                //返回信息
                XmlElement ErrorMsg = xml.CreateNode("ErrorMsg", "系统异常：" + ex);
                // The full exception text, stack trace included, goes into ErrorMsg.
                xml.SetNodeValue("response", ErrorMsg);

                //LIST
                XmlElement eleList = xml.CreateNode("List", null);
                XmlElement eleItem = xml.CreateNode("Item", null);
                //班次代码
                XmlElement Code = xml.CreateNode("Code", ""); eleItem.AppendChild(Code);
                //班次名称
                XmlElement Name = xml.CreateNode("Name", ""); eleItem.AppendChild(Name);
                //开始时间
                XmlElement BeginTime = xml.CreateNode("BeginTime", ""); eleItem.AppendChild(BeginTime);
                //结束时间
                XmlElement EndTime = xml.CreateNode("EndTime", ""); eleItem.AppendChild(EndTime);
                eleList.AppendChild(eleItem);
                xml.SetNodeValue("response", eleList);
            }
            // Logs the request and reply for every path of QueryRegSchedule.
            AddLog.AddTxt("接口名称：QueryRegSchedule入参：" + strXML + "出参：" + xml.GetXmlString(), "接口出入参", "Log");
            // Returns the same serialized reply that was just logged.
            return xml.GetXmlString();
        }
        #endregion
        #endregion
    }
}
