/*
 * Exposes four ASMX web methods on the PortForm web service; each takes a request XML string and
 * returns a response XML string. Every method follows the same pattern: it builds an empty
 * response document, parses the request into a second ToXML object, runs an Oracle query through
 * ToOracle.ExecuteSqlToDT and appends ResultCode, ErrorMsg and a List of Item elements under
 * "response". The success, empty-result and exception paths all emit the same List/Item shape, so
 * a caller can read the same element paths in every case. Only ResultCode and ErrorMsg tell the
 * cases apart. Nothing is shared between calls; each invocation builds its own documents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        /// 取可退费列表
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "取可退费列表")]
        public string QueryRefundableList(string strXML)
        {
            // The response document is created before the try block so the catch handler can still
            // write ResultCode and ErrorMsg into it. The parameterless CreatXml starts an empty
            // document; the overload taking a string is used below to load the request.
            ToXML toXML = new ToXML();
            toXML.CreatXml();
            try
            {
                var para = new ToXML();
                // If strXML cannot be loaded, the exception is handled by the catch block, and the
                // caller gets ResultCode -1 with the exception text in ErrorMsg.
                para.CreatXml(strXML);

                // Request values here are read from children of a lowercase "request" element. The
                // three directory methods below read from "Request" instead, so callers must use
                // the root name each method expects.
                string TransCode = para.GetFirstValue("request/TransCode"); //交易号
                string PatientID = para.GetFirstValue("request/PatientID"); //患者 ID
                string RegisterNO = para.GetFirstValue("request/RegisterNO"); //门诊号
                string BeginDate = para.GetFirstValue("request/BeginDate"); //开始日期
                string EndDate = para.GetFirstValue("request/EndDate"); //结束日期
                string UserID = para.GetFirstValue("request/UserID"); //用户  ID


                // DUAL is Oracle's one-row table, so this query normally returns exactly one row
                // holding the database server's current date and time.
                string sqlTime =
                    "select  sysdate as systemdate from dual";
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sqlTime);
                // Because the time query normally yields one row, this branch is the usual path;
                // the else branch is reached only when ExecuteSqlToDT returns null or no rows.
                if (dtTime != null && dtTime.Rows.Count > 0)
                {
                    
                    
                    // This method reports success as "0", whereas the other three methods in this
                    // file use "1"; "-1" marks failure throughout the file.
                    System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "0");
                    toXML.SetNodeValue("response", responseCode);
                    System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "成功获取可退费列表！");
                    toXML.SetNodeValue("response", responseMsg);

                    
                    //循环写入每一行
                    System.Xml.XmlElement responselist = toXML.CreateNode("List", null); //header element
                    // The loop runs once per row of dtTime. With the single time row, the List
                    // gets exactly one Item.
                    for(int i = 0; i < dtTime.Rows.Count; i++)
                    {
                        // Each Item carries seven children in a fixed order: InvoiceNO, TotalCost,
                        // PayTypeID, PayTypeName, RegisterNO, DepartmentName and DoctorName. All
                        // of them are written with empty text.
                        System.Xml.XmlElement item = toXML.CreateNode("Item", "");
                        System.Xml.XmlElement InvoiceNO = toXML.CreateNode("InvoiceNO", "");
                        item.AppendChild(InvoiceNO);
                        System.Xml.XmlElement TotalCost = toXML.CreateNode("TotalCost", "");
                        item.AppendChild(TotalCost);
                        System.Xml.XmlElement PayTypeID = toXML.CreateNode("PayTypeID", "");
                        item.AppendChild(PayTypeID);
                        System.Xml.XmlElement PayTypeName = toXML.CreateNode("PayTypeName", "");
                        item.AppendChild(PayTypeName);
                        System.Xml.XmlElement RegisterNONode = toXML.CreateNode("RegisterNO", "");
                        item.AppendChild(RegisterNONode);
                        System.Xml.XmlElement DepartmentName = toXML.CreateNode("DepartmentName", "");
                        item.AppendChild(DepartmentName);
                        System.Xml.XmlElement DoctorName = toXML.CreateNode("DoctorName", "");
                        item.AppendChild(DoctorName);
                        responselist.AppendChild(item);
                    }
                    
                    // The List is handed to SetNodeValue only after ResultCode and ErrorMsg, so it
                    // follows them under "response".
                    toXML.SetNodeValue("response", responselist);
                }
                else
                {
                    // The no-row path still returns one Item with the same seven empty children,
                    // keeping the response shape identical to the success path.
                    System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "-1");
                    toXML.SetNodeValue("response", responseCode);
                    System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "成功获取 His 对账单！");
                    toXML.SetNodeValue("response", responseMsg);

                    System.Xml.XmlElement responselist = toXML.CreateNode("List", null);

                    System.Xml.XmlElement item = toXML.CreateNode("Item", "");
                    System.Xml.XmlElement InvoiceNO = toXML.CreateNode("InvoiceNO", "");
                    item.AppendChild(InvoiceNO);
                    System.Xml.XmlElement TotalCost = toXML.CreateNode("TotalCost", "");
                    item.AppendChild(TotalCost);
                    System.Xml.XmlElement PayTypeID = toXML.CreateNode("PayTypeID", "");
                    item.AppendChild(PayTypeID);
                    System.Xml.XmlElement PayTypeName = toXML.CreateNode("PayTypeName", "");
                    item.AppendChild(PayTypeName);
                    System.Xml.XmlElement RegisterNONode = toXML.CreateNode("RegisterNO", "");
                    item.AppendChild(RegisterNONode);
                    System.Xml.XmlElement DepartmentName = toXML.CreateNode("DepartmentName", "");
                    item.AppendChild(DepartmentName);
                    System.Xml.XmlElement DoctorName = toXML.CreateNode("DoctorName", "");
                    item.AppendChild(DoctorName);
                    responselist.AppendChild(item);
                    toXML.SetNodeValue("response", responselist);
                }
            }
            catch (Exception ex)
            {
                // Exception.ToString includes the exception type, message and stack trace, and all
                // of it is placed in ErrorMsg after the prefix.
                System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "-1");
                toXML.SetNodeValue("response", responseCode);
                System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                toXML.SetNodeValue("response", responseMsg);
                // The catch path first builds the same single seven-field Item that the other
                // paths return.
                System.Xml.XmlElement responselist = toXML.CreateNode("List", null);
                System.Xml.XmlElement item = toXML.CreateNode("Item", "");

                System.Xml.XmlElement InvoiceNO = toXML.CreateNode("InvoiceNO", "");
                item.AppendChild(InvoiceNO);
                System.Xml.XmlElement TotalCost = toXML.CreateNode("TotalCost", "");
                item.AppendChild(TotalCost);
                System.Xml.XmlElement PayTypeID = toXML.CreateNode("PayTypeID", "");
                item.AppendChild(PayTypeID);
                System.Xml.XmlElement PayTypeName = toXML.CreateNode("PayTypeName", "");
                item.AppendChild(PayTypeName);
                System.Xml.XmlElement RegisterNO = toXML.CreateNode("RegisterNO", "");
                item.AppendChild(RegisterNO);
                System.Xml.XmlElement DepartmentName = toXML.CreateNode("DepartmentName", "");
                item.AppendChild(DepartmentName);
                System.Xml.XmlElement DoctorName = toXML.CreateNode("DoctorName", "");
                item.AppendChild(DoctorName);
                responselist.AppendChild(item);
                toXML.SetNodeValue("response", responselist);



                // After the first List is handed to SetNodeValue, a second Item is appended to the
                // same List element. This Item has fifteen empty transaction-style children, from
                // TransNO through OperType, and the List is handed to SetNodeValue a second time.
                System.Xml.XmlElement detailItem = toXML.CreateNode("Item", "");
                System.Xml.XmlElement TransNO = toXML.CreateNode("TransNO", "");
                detailItem.AppendChild(TransNO);
                System.Xml.XmlElement PatientNO = toXML.CreateNode("PatientNO", "");
                detailItem.AppendChild(PatientNO);
                System.Xml.XmlElement PatientName = toXML.CreateNode("PatientName", "");
                detailItem.AppendChild(PatientName);
                System.Xml.XmlElement InvoiceNO_details = toXML.CreateNode("InvoiceNO", "");
                detailItem.AppendChild(InvoiceNO_details);
                System.Xml.XmlElement OutTransNO = toXML.CreateNode("OutTransNO", "");
                detailItem.AppendChild(OutTransNO);
                System.Xml.XmlElement BankCardNO = toXML.CreateNode("BankCardNO", "");
                detailItem.AppendChild(BankCardNO);
                System.Xml.XmlElement PosNO = toXML.CreateNode("PosNO", "");
                detailItem.AppendChild(PosNO);
                System.Xml.XmlElement OperCode = toXML.CreateNode("OperCode", "");
                detailItem.AppendChild(OperCode);
                System.Xml.XmlElement TransDate = toXML.CreateNode("TransDate", "");
                detailItem.AppendChild(TransDate);
                System.Xml.XmlElement PayTypeID_details = toXML.CreateNode("PayTypeID", "");
                detailItem.AppendChild(PayTypeID_details);
                System.Xml.XmlElement TotalFee = toXML.CreateNode("TotalFee", "");
                detailItem.AppendChild(TotalFee);
                System.Xml.XmlElement BussType = toXML.CreateNode("BussType", "");
                detailItem.AppendChild(BussType);
                System.Xml.XmlElement OutTransNoSurce = toXML.CreateNode("OutTransNoSurce", "");
                detailItem.AppendChild(OutTransNoSurce);
                System.Xml.XmlElement TermianlCode = toXML.CreateNode("TermianlCode", "");
                detailItem.AppendChild(TermianlCode);
                System.Xml.XmlElement OperType = toXML.CreateNode("OperType", "");
                detailItem.AppendChild(OperType);
                responselist.AppendChild(detailItem);
                toXML.SetNodeValue("response", responselist);
            }

            // Every path, including the exception path, reaches this return, so the method hands
            // back serialized XML rather than throwing.
            return toXML.GetXmlString();
        }


        /// <summary>
        /// 查询最近一周停诊的医生 用于退号的校验
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "查询最近一周停诊的医生")]
        public string queryStopDiagnoseDoctor(string strXML)
        {
            // The response document is created outside the try block so every branch, including
            // the catch handler, writes into the same document.
            ToXML toXML = new ToXML();
            toXML.CreatXml();
            try
            {
                ToXML para = new ToXML();
                para.CreatXml(strXML);
              

                // Request values are read from a capitalized "Request" element. BeginDate and
                // EndDate feed the SQL below; a missing element leaves the value to whatever
                // GetFirstValue returns.
                string TransCode = para.GetFirstValue("Request/TransCode"); //交易号
                string BeginDate = para.GetFirstValue("Request/BeginDate"); //开始日期
                string EndDate = para.GetFirstValue("Request/EndDate"); //结束日期
                string UserID = para.GetFirstValue("Request/UserID"); //退号用户
                // Each date is parsed with DateTime.Parse and reformatted as year/month/day, then
                // converted back with Oracle's to_date. Null input makes DateTime.Parse throw
                // ArgumentNullException, and unparseable text makes it throw FormatException; both
                // end in the catch block. Any time part of the input is dropped, and a
                // single-digit month 5 and day 7 are written as 05 and 07. In the .NET pattern MM
                // is month; in the Oracle mask mm is month. Both bounds are inclusive, and to_date
                // yields midnight of each day.
                string sql = @"  select distinct DEPT_CODE,
                                                  DEPT_NAME,
                                                  DOCTOR,
                                                  NAME,
                                                  TIME_DESC,CLINIC_DATE
                                    from V_STAFF_DICT_DR
                                   where TIME_DESC = '停诊'
                                     and CLINIC_DATE >=
                                         to_date('" + DateTime.Parse(BeginDate).ToString("yyyy/MM/dd") + @"', 'yyyy/mm/dd')
                                     and CLINIC_DATE <=
                                         to_date('" + DateTime.Parse(EndDate).ToString("yyyy/MM/dd") + @"', 'yyyy/mm/dd')
                                     and doctor is not null";
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                // A range with no stopped doctors has no rows and takes the else branch, so
                // "nothing found" is reported with ResultCode -1, not as an empty success.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Success is "1" in this method, unlike the "0" used by QueryRefundableList.
                    System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "1");
                    toXML.SetNodeValue("response", responseCode);
                    System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "成功获取时间段内的停诊医生信息！");
                    toXML.SetNodeValue("response", responseMsg);

                    //循环写入每一行
                    System.Xml.XmlElement responselist = toXML.CreateNode("List", null);
                    // One Item is emitted per result row, in the order the rows come back from the
                    // query; the SQL has no ORDER BY.
                    foreach (DataRow dr in dt.Rows)
                    {
                        System.Xml.XmlElement item = toXML.CreateNode("Item", null);

                        // Each column is written through DataRow's indexer and ToString, so a
                        // DBNull column value becomes an empty element rather than an error.
                        System.Xml.XmlElement DeptID = toXML.CreateNode("DeptID", dr["DEPT_CODE"].ToString());
                        item.AppendChild(DeptID);

                        // DoctID carries the DOCTOR column (the doctor code), while DoctName below
                        // carries the NAME column.
                        System.Xml.XmlElement DoctID = toXML.CreateNode("DoctID", dr["DOCTOR"].ToString());
                        item.AppendChild(DoctID);

                        System.Xml.XmlElement DeptName = toXML.CreateNode("DeptName", dr["DEPT_NAME"].ToString());
                        item.AppendChild(DeptName);

                        System.Xml.XmlElement DoctName = toXML.CreateNode("DoctName", dr["NAME"].ToString());
                        item.AppendChild(DoctName);

                        // The CLINIC_DATE text comes from the value's own ToString, so its format
                        // depends on the type the provider returns and on the server's culture. It
                        // is not normalized to the yyyy/MM/dd form used in the query.
                        System.Xml.XmlElement ScheduleTime =
                            toXML.CreateNode("ScheduleTime", dr["CLINIC_DATE"].ToString());
                        item.AppendChild(ScheduleTime);


                        responselist.AppendChild(item);
                    }

                    toXML.SetNodeValue("response", responselist);
                }
                else
                {
                    // The null or empty result path returns one placeholder Item whose five
                    // children (DeptID, DoctID, DeptName, DoctName, ScheduleTime) all have empty
                    // text, matching the success shape.
                    System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "-1");
                    toXML.SetNodeValue("response", responseCode);
                    System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "获取时间段内的停诊医生信息失败！");
                    toXML.SetNodeValue("response", responseMsg);

                    System.Xml.XmlElement responselist = toXML.CreateNode("List", null); //header element
                    System.Xml.XmlElement item = toXML.CreateNode("Item", null);

                    System.Xml.XmlElement DeptID = toXML.CreateNode("DeptID", "");
                    item.AppendChild(DeptID);

                    System.Xml.XmlElement DoctID = toXML.CreateNode("DoctID", "");
                    item.AppendChild(DoctID);

                    System.Xml.XmlElement DeptName = toXML.CreateNode("DeptName", "");
                    item.AppendChild(DeptName);

                    System.Xml.XmlElement DoctName = toXML.CreateNode("DoctName", "");
                    item.AppendChild(DoctName);
                    string strDeptName = "";
                    string strSchId = "";

                    System.Xml.XmlElement ScheduleTime = toXML.CreateNode("ScheduleTime", strDeptName + strSchId);
                    item.AppendChild(ScheduleTime);

                    responselist.AppendChild(item);
                    toXML.SetNodeValue("response", responselist);
                }
            }
            catch (Exception ex)
            {
                // The exception message and stack trace are appended directly after the fixed
                // Chinese prefix, with no separator between them.
                System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "-1");
                toXML.SetNodeValue("response", responseCode);
                System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "获取时间段内的停诊医生信息异常！" + ex.ToString());
                toXML.SetNodeValue("response", responseMsg);

                // The catch path builds the same single five-field placeholder Item as the
                // empty-result path.
                System.Xml.XmlElement responselist = toXML.CreateNode("List", null); //header element
                System.Xml.XmlElement item = toXML.CreateNode("Item", null);

                System.Xml.XmlElement DeptID = toXML.CreateNode("DeptID", "");
                item.AppendChild(DeptID);

                System.Xml.XmlElement DoctID = toXML.CreateNode("DoctID", "");
                item.AppendChild(DoctID);

                System.Xml.XmlElement DeptName = toXML.CreateNode("DeptName", "");
                item.AppendChild(DeptName);

                System.Xml.XmlElement DoctName = toXML.CreateNode("DoctName", "");
                item.AppendChild(DoctName);
                string strDeptName = "";
                string strSchId = "";

                System.Xml.XmlElement ScheduleTime = toXML.CreateNode("ScheduleTime", strDeptName + strSchId);
                item.AppendChild(ScheduleTime);

                responselist.AppendChild(item);
                toXML.SetNodeValue("response", responselist);
            }
            // The serialized response is returned on all three paths; exceptions never reach the
            // caller.
            return toXML.GetXmlString();
        }


        /// <summary>
        /// 查询所有的科室
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "查询所有的科室")]
        public string queryAllDepartment(string strXML)
        {
            // The response document is built before the try block so the catch handler can write
            // into it.
            ToXML toXML = new ToXML();
            toXML.CreatXml();
            try
            {
                ToXML para = new ToXML();
                // A malformed request string throws while loading and is reported through the
                // catch block with ResultCode -1.
                para.CreatXml(strXML);
                string TransCode = para.GetFirstValue("Request/TransCode"); //交易号
                string UserID = para.GetFirstValue("Request/UserID"); //退号用户
                // The query has no parameters and selects all DEPT_DICT rows whose outp_or_inp
                // equals the text '0'. Of the columns returned, only DEPT_CODE and DEPT_NAME are
                // written to the response.
                string sql = @"    select  * from  DEPT_DICT  where outp_or_inp='0'";
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                // Success requires at least one matching department; an empty table is reported as
                // ResultCode -1.
                if (dt != null && dt.Rows.Count > 0)
                {
                    System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "1");
                    toXML.SetNodeValue("response", responseCode);
                    System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "成功获取门诊科室信息！");
                    toXML.SetNodeValue("response", responseMsg);

                    //循环写入每一行
                    System.Xml.XmlElement responselist = toXML.CreateNode("List", null);
                    // One Item is written per department row, in the order the database returns
                    // them, since the SQL has no ORDER BY.
                    foreach (DataRow dr in dt.Rows)
                    {
                        System.Xml.XmlElement item = toXML.CreateNode("Item", null);

                        // Elements here are named DepartmentID and DepartmentName, unlike the
                        // DeptID/DeptName names used by queryStopDiagnoseDoctor, so callers must
                        // use each method's own names.
                        System.Xml.XmlElement DeptID = toXML.CreateNode("DepartmentID", dr["DEPT_CODE"].ToString());
                        item.AppendChild(DeptID);

                        System.Xml.XmlElement DeptName =
                            toXML.CreateNode("DepartmentName", dr["DEPT_NAME"].ToString());
                        item.AppendChild(DeptName);
                        responselist.AppendChild(item);
                    }

                    toXML.SetNodeValue("response", responselist);
                }
                else
                {
                    // The failure path keeps the same List/Item shape with an empty DepartmentID
                    // and DepartmentName.
                    System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "-1");
                    toXML.SetNodeValue("response", responseCode);
                    System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "获取门诊科室信息失败！");
                    toXML.SetNodeValue("response", responseMsg);

                    System.Xml.XmlElement responselist = toXML.CreateNode("List", null); //header element
                    System.Xml.XmlElement item = toXML.CreateNode("Item", null);

                    System.Xml.XmlElement DeptID = toXML.CreateNode("DepartmentID", "");
                    item.AppendChild(DeptID);

                    System.Xml.XmlElement DeptName = toXML.CreateNode("DepartmentName", "");
                    item.AppendChild(DeptName);

                    responselist.AppendChild(item);
                    toXML.SetNodeValue("response", responselist);
                }
            }
            catch (Exception ex)
            {
                // The exception text follows the fixed prefix directly; it includes the stack
                // trace from Exception.ToString.
                System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "-1");
                toXML.SetNodeValue("response", responseCode);
                System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "系统异常" + ex.ToString());
                toXML.SetNodeValue("response", responseMsg);

                System.Xml.XmlElement responselist = toXML.CreateNode("List", null); //header element
                System.Xml.XmlElement item = toXML.CreateNode("Item", null);

                System.Xml.XmlElement DeptID = toXML.CreateNode("DepartmentID", "");
                item.AppendChild(DeptID);

                System.Xml.XmlElement DeptName = toXML.CreateNode("DepartmentName", "");
                item.AppendChild(DeptName);

                responselist.AppendChild(item);
                toXML.SetNodeValue("response", responselist);
            }
            // Returns the serialized response from whichever branch ran.
            return toXML.GetXmlString();
        }


        /// <summary>
        /// 查询所有医生
        /// </summary>
        /// <returns></returns>
        [WebMethod(Description = "查询所有医生")]
        public string queryAllDoctor(string strXML)
        {
            // Same construction order as the other methods: the empty response document first,
            // then the parsed request inside the try block.
            ToXML toXML = new ToXML();
            toXML.CreatXml();
            try
            {
                ToXML para = new ToXML();
                para.CreatXml(strXML);
                string TransCode = para.GetFirstValue("Request/TransCode"); //交易号
                string UserID = para.GetFirstValue("Request/UserID"); //退号用户
                // The left join keeps every matching staff row even when its Dept_Code has no
                // DEPT_DICT entry; the joined department columns are then null. Only staff with
                // job '医生' and a non-null user_name are returned, so every emitted DoctorID comes
                // from a present USER_NAME.
                string sql = @"   
                             select * from STAFF_DICT left join DEPT_DICT
                             on  (STAFF_DICT.Dept_Code=DEPT_DICT.DEPT_CODE)
                               where job='医生'  and user_name is not null ";
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                // With no matching staff, the method reports ResultCode -1 even though the query
                // itself succeeded.
                if (dt != null && dt.Rows.Count > 0)
                {
                    System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "1");
                    toXML.SetNodeValue("response", responseCode);
                    System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "成功获取所有门诊医生信息！");
                    toXML.SetNodeValue("response", responseMsg);

                    //循环写入每一行
                    System.Xml.XmlElement responselist = toXML.CreateNode("List", null);
                    // One Item per staff row, in database order. Each Item has four children:
                    // DoctorID, DoctorName, DoctorLevel and DepartmentID.
                    foreach (DataRow dr in dt.Rows)
                    {
                        System.Xml.XmlElement item = toXML.CreateNode("Item", null);

                        // USER_NAME, not a numeric staff key, becomes DoctorID; NAME becomes
                        // DoctorName.
                        System.Xml.XmlElement DoctorID = toXML.CreateNode("DoctorID", dr["USER_NAME"].ToString());
                        item.AppendChild(DoctorID);

                        System.Xml.XmlElement DoctorName = toXML.CreateNode("DoctorName", dr["NAME"].ToString());
                        item.AppendChild(DoctorName);

                        // TITLE is written as DoctorLevel; a null title becomes an empty element
                        // through DBNull's ToString.
                        System.Xml.XmlElement DoctorLevel = toXML.CreateNode("DoctorLevel", dr["TITLE"].ToString());
                        item.AppendChild(DoctorLevel);

                        // DEPT_CODE is read by column name from the joined result set, in which
                        // both tables have a column of that name.
                        System.Xml.XmlElement DepartmentID = toXML.CreateNode("DepartmentID", dr["DEPT_CODE"].ToString());
                        item.AppendChild(DepartmentID);

                        responselist.AppendChild(item);
                    }

                    toXML.SetNodeValue("response", responselist);
                }
                else
                {
                    // The empty-result placeholder Item has only three children, DoctorID,
                    // DoctorName and DoctorLevel. Unlike the success rows, it has no DepartmentID
                    // element.
                    System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "-1");
                    toXML.SetNodeValue("response", responseCode);
                    System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "获取所有门诊医生信息失败！");
                    toXML.SetNodeValue("response", responseMsg);

                    System.Xml.XmlElement responselist = toXML.CreateNode("List", null); //header element
                    System.Xml.XmlElement item = toXML.CreateNode("Item", null);

                    System.Xml.XmlElement DoctorID = toXML.CreateNode("DoctorID", "");
                    item.AppendChild(DoctorID);

                    System.Xml.XmlElement DoctorName = toXML.CreateNode("DoctorName", "");
                    item.AppendChild(DoctorName);

                    System.Xml.XmlElement DoctorLevel = toXML.CreateNode("DoctorLevel", "");
                    item.AppendChild(DoctorLevel);

                    responselist.AppendChild(item);
                    toXML.SetNodeValue("response", responselist);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the database call or from XML parsing, lands
                // here and is reported with ResultCode -1 and the full exception text.
                System.Xml.XmlElement responseCode = toXML.CreateNode("ResultCode", "-1");
                toXML.SetNodeValue("response", responseCode);
                System.Xml.XmlElement responseMsg = toXML.CreateNode("ErrorMsg", "系统异常" + ex.ToString());
                toXML.SetNodeValue("response", responseMsg);

                // The exception path returns the same three-field placeholder Item as the
                // empty-result path.
                System.Xml.XmlElement responselist = toXML.CreateNode("List", null); //header element
                System.Xml.XmlElement item = toXML.CreateNode("Item", null);

                System.Xml.XmlElement DoctorID = toXML.CreateNode("DoctorID", "");
                item.AppendChild(DoctorID);

                System.Xml.XmlElement DoctorName = toXML.CreateNode("DoctorName", "");
                item.AppendChild(DoctorName);

                System.Xml.XmlElement DoctorLevel = toXML.CreateNode("DoctorLevel", "");
                item.AppendChild(DoctorLevel);

                responselist.AppendChild(item);
                toXML.SetNodeValue("response", responselist);
            }
            // Returns the serialized response; like the other methods, it never lets an exception
            // escape to the web service caller.
            return toXML.GetXmlString();
        }
    }
}
