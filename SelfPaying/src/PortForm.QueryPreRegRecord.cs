/*
 * Answers a self-service terminal's query for a patient's booked clinic visits, taking an XML
 * request string and returning an XML response string. QueryPreRegRecord reads the patient and
 * date range from the request, loads matching clinic_master rows from Oracle, and writes
 * ResultCode, ErrorMsg and a List node into one response document. For each row,
 * SplicingReturnParamSecond adds one Item, running its own lookups for department name, doctor
 * name and the two fees. When no rows are found, or any exception is thrown, the List still holds
 * one Item whose fields are all empty. Every call is logged with its input and output before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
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

        #region 自助缴费平台接口

        #region 预约挂号查询
        /// <summary>
        /// 预约挂号查询
        /// </summary>
        /// <param name="strXML"></param>
        /// <returns></returns>
        [WebMethod(Description = "预约挂号查询")]
        public string QueryPreRegRecord(string strXML)
        {
            #region 实例化ToXml类
            // The response document is built before the try block so that the success branch, the
            // empty branch and the catch block all write into the same object, and the log and
            // return after the catch always have a document.
            SystemModel.DisposeModel.ToXML xmlRes = new SystemModel.DisposeModel.ToXML();
            xmlRes.CreatXml();
            #endregion

            try
            {
                #region 参数处理类赋值
                // The request is parsed into a second ToXML instance, kept apart from the
                // response; a malformed strXML fails here and lands in the catch block.
                SystemModel.DisposeModel.ToXML txtXml = new SystemModel.DisposeModel.ToXML();
                txtXml.CreatXml(strXML);
                #endregion

                #region 获取节点值
                // Each value is read by a path under the Request root element.
                string TransCode = txtXml.GetFirstValue("Request/TransCode");//交易码
                string PatientID = txtXml.GetFirstValue("Request/PatientID");//病人索引
                string StartDate = txtXml.GetFirstValue("Request/StartDate");//开始日期
                string EndDate = txtXml.GetFirstValue("Request/EndDate");//结束日期
                string UserID = txtXml.GetFirstValue("Request/UserID");//终端号
                #endregion

                #region SQL查询预约数据
                // StartDate and EndDate must fit the yyyy-mm-dd mask given to TO_DATE. Both bounds
                // are inclusive, so equal dates select a single day. Only rows with mode_code 'Z'
                // and registration_status '0' are returned, and each value passes through
                // EscapeSqlLiteral before it is spliced into the text.
                string strSql = @" select * from clinic_master WHERE PATIENT_ID='" + EscapeSqlLiteral(PatientID) + @"' AND VISIT_DATE>=TO_DATE('" + EscapeSqlLiteral(StartDate) + @"','yyyy-mm-dd') and VISIT_DATE<= TO_DATE('" + EscapeSqlLiteral(EndDate) + @"', 'yyyy-mm-dd') and mode_code='Z' and registration_status='0'";
                DataTable dt = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSql);
                #endregion

                #region 拼接返回参数
                // A null table and an empty table both take the else branch, so the caller sees
                // ResultCode -1 either way.
                if (dt != null && dt.Rows.Count > 0)
                {
                    #region 返回参数Result节点
                    // ResultCode and ErrorMsg are added before List, which keeps the same element
                    // order as the other two branches.
                    XmlElement element = xmlRes.CreateNode("ResultCode", "0");
                    xmlRes.SetNodeValue("response", element);
                    XmlElement element1 = xmlRes.CreateNode("ErrorMsg", "预约挂号查询成功！");
                    xmlRes.SetNodeValue("response", element1);
                    #endregion

                    #region 返回参数List节点
                    // The List element is filled row by row and only handed to the response after
                    // the loop, so the Items keep the query's row order.
                    XmlElement element2 = xmlRes.CreateNode("List", null);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow drow = dt.Rows[i];

                        // Each call runs four more queries, so a result of 3 rows costs 1 + 3 × 4
                        // = 13 database round trips in total.
                        SplicingReturnParamSecond(xmlRes, element2, drow);
                    }
                    xmlRes.SetNodeValue("response", element2);
                    #endregion
                }
                else
                {
                    #region 返回参数Result节点
                    // A successful query with no rows gets the same ResultCode -1 as a thrown
                    // exception; only the ErrorMsg text tells the two apart.
                    XmlElement element = xmlRes.CreateNode("ResultCode", "-1");
                    xmlRes.SetNodeValue("response", element);
                    XmlElement element1 = xmlRes.CreateNode("ErrorMsg", "预约挂号查询失败！");
                    xmlRes.SetNodeValue("response", element1);
                    #endregion

                    #region 返回参数List节点
                    // A single placeholder Item with all fourteen fields empty keeps the response
                    // shape the same as a real result. The fields are in the same order as in
                    // SplicingReturnParamSecond, and any field added there needs adding here and
                    // in the catch block too.
                    XmlElement element2 = xmlRes.CreateNode("List", null);
                    XmlElement element3 = xmlRes.CreateNode("Item", null);

                    XmlElement element4 = xmlRes.CreateNode("DepartmentName", "");
                    element3.AppendChild(element4);
                    XmlElement element13 = xmlRes.CreateNode("ScheduleID", "");
                    element3.AppendChild(element13);
                    XmlElement element14 = xmlRes.CreateNode("BookDate", "");
                    element3.AppendChild(element14);
                    XmlElement element15 = xmlRes.CreateNode("Noon", "");
                    element3.AppendChild(element15);
                    XmlElement element16 = xmlRes.CreateNode("DoctorName", "");
                    element3.AppendChild(element16);
                    XmlElement element5 = xmlRes.CreateNode("RegLevelName", "");
                    element3.AppendChild(element5);
                    XmlElement element6 = xmlRes.CreateNode("RegCost", "");
                    element3.AppendChild(element6);
                    XmlElement element7 = xmlRes.CreateNode("DiagCost", "");
                    element3.AppendChild(element7);
                    XmlElement element8 = xmlRes.CreateNode("OtherCost", "");
                    element3.AppendChild(element8);
                    XmlElement element9 = xmlRes.CreateNode("ClinicTime", "");
                    element3.AppendChild(element9);
                    XmlElement element10 = xmlRes.CreateNode("RegFlow", "");
                    element3.AppendChild(element10);
                    XmlElement element11 = xmlRes.CreateNode("MedType", "");
                    element3.AppendChild(element11);
                    XmlElement element12 = xmlRes.CreateNode("DiagCode", "");
                    element3.AppendChild(element12);
                    XmlElement element17 = xmlRes.CreateNode("DiagName", "");
                    element3.AppendChild(element17);

                    element2.AppendChild(element3);
                    xmlRes.SetNodeValue("response", element2);
                    #endregion
                }
                #endregion
            }
            catch (Exception ex)
            {
                #region 返回参数Result节点
                // ErrorMsg carries the full ex.ToString() text, stack trace included.
                XmlElement element = xmlRes.CreateNode("ResultCode", "-1");
                xmlRes.SetNodeValue("response", element);
                XmlElement element1 = xmlRes.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                xmlRes.SetNodeValue("response", element1);
                #endregion

                #region 返回参数List节点
                // This block repeats the placeholder Item of the empty-result branch, field for
                // field.
                XmlElement element2 = xmlRes.CreateNode("List", null);
                XmlElement element3 = xmlRes.CreateNode("Item", null);

                XmlElement element4 = xmlRes.CreateNode("DepartmentName", "");
                element3.AppendChild(element4);
                XmlElement element13 = xmlRes.CreateNode("ScheduleID", "");
                element3.AppendChild(element13);
                XmlElement element14 = xmlRes.CreateNode("BookDate", "");
                element3.AppendChild(element14);
                XmlElement element15 = xmlRes.CreateNode("Noon", "");
                element3.AppendChild(element15);
                XmlElement element16 = xmlRes.CreateNode("DoctorName", "");
                element3.AppendChild(element16);
                XmlElement element5 = xmlRes.CreateNode("RegLevelName", "");
                element3.AppendChild(element5);
                XmlElement element6 = xmlRes.CreateNode("RegCost", "");
                element3.AppendChild(element6);
                XmlElement element7 = xmlRes.CreateNode("DiagCost", "");
                element3.AppendChild(element7);
                XmlElement element8 = xmlRes.CreateNode("OtherCost", "");
                element3.AppendChild(element8);
                XmlElement element9 = xmlRes.CreateNode("ClinicTime", "");
                element3.AppendChild(element9);
                XmlElement element10 = xmlRes.CreateNode("RegFlow", "");
                element3.AppendChild(element10);
                XmlElement element11 = xmlRes.CreateNode("MedType", "");
                element3.AppendChild(element11);
                XmlElement element12 = xmlRes.CreateNode("DiagCode", "");
                element3.AppendChild(element12);
                XmlElement element17 = xmlRes.CreateNode("DiagName", "");
                element3.AppendChild(element17);

                element2.AppendChild(element3);
                xmlRes.SetNodeValue("response", element2);
                #endregion
            }

            #region 记录日志
            // Runs after the try/catch on every path, so each call writes one log entry holding
            // both the raw request and the final response.
            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：QueryPreRegRecord" + "入参：" + strXML + "出参：" + xmlRes.GetXmlString(), "接口出入参", "Log");
            #endregion

            return xmlRes.GetXmlString();

        }

        #region 第二次拼接预约挂号记录
        /// <summary>
        /// 第二次拼接预约挂号记录
        /// </summary>
        /// <param name="xmlRes"></param>
        /// <param name="element1"></param>
        /// <param name="drow"></param>
        private void SplicingReturnParamSecond(SystemModel.DisposeModel.ToXML xmlRes, XmlElement element1, DataRow drow)
        {
            // Builds one Item from a clinic_master row and appends it to the List element passed
            // in as element1. Fields that need lookups fall back to "" or "0.00" when the lookup
            // finds no row, so every Item gets its fields in a fixed order, apart from ClinicTime
            // as noted below.
            XmlElement element2 = xmlRes.CreateNode("Item", null);

            // The department name comes from the first DEPT_DICT row whose dept_code equals the
            // visit's VISIT_DEPT.
            string deptSql = @"select  * from  DEPT_DICT where dept_code='" + EscapeSqlLiteral(drow["VISIT_DEPT"].ToString()) + @"'";
            DataTable dtDept = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(deptSql);
            if (dtDept != null && dtDept.Rows.Count > 0)
            {
                XmlElement element3 = xmlRes.CreateNode("DepartmentName", dtDept.Rows[0]["DEPT_NAME"].ToString());//科室名称
                element2.AppendChild(element3);
            }
            else
            {
                XmlElement element3 = xmlRes.CreateNode("DepartmentName", "");//科室名称
                element2.AppendChild(element3);
            }
            // A database null gives DBNull, whose ToString is an empty string, so a missing column
            // value becomes an empty element rather than an error.
            XmlElement element4 = xmlRes.CreateNode("ScheduleID", drow["SERIAL_NO"].ToString());//排班计划
            element2.AppendChild(element4);
            // BookDate uses the value's default ToString rather than a fixed pattern, so its text
            // format follows the server's culture settings.
            XmlElement element5 = xmlRes.CreateNode("BookDate", drow["VISIT_DATE"].ToString());//就诊日期
            element2.AppendChild(element5);
            // Noon carries the raw VISIT_TIME_DESC text, while ClinicTime below is derived from
            // the same column.
            XmlElement element6 = xmlRes.CreateNode("Noon", drow["VISIT_TIME_DESC"].ToString());//午别
            element2.AppendChild(element6);

            // The DOCTOR column is matched against STAFF_DICT.USER_NAME, and the first match's
            // NAME is shown.
            string doctorSql = @"SELECT  * FROM STAFF_DICT  WHERE USER_NAME='" + EscapeSqlLiteral(drow["DOCTOR"].ToString()) + @"'";
            DataTable dtDoctor = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(doctorSql);
            if (dtDoctor != null && dtDoctor.Rows.Count > 0)
            {
                XmlElement element7 = xmlRes.CreateNode("DoctorName", dtDoctor.Rows[0]["NAME"].ToString());//医生姓名
                element2.AppendChild(element7);
            }
            else
            {
                XmlElement element7 = xmlRes.CreateNode("DoctorName", "");//医生姓名
                element2.AppendChild(element7);
            }

            // RegLevelName is the raw CLINIC_TYPE value, which also drives both fee lookups below.
            XmlElement element8 = xmlRes.CreateNode("RegLevelName", drow["CLINIC_TYPE"].ToString());//挂号级别
            element2.AppendChild(element8);

            // Only the first matching row's PRICE is used. Because of the LEFT JOIN, a setting row
            // with no PRICE_LIST match gives a null PRICE, which becomes "" rather than the "0.00"
            // used when no setting row exists at all.
            string regFeeSql = @"SELECT  A.CHARGE_ITEM,B.PRICE  FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(drow["CLINIC_TYPE"].ToString()) + @"' AND A.CHARGE_ITEM='挂号费' and stop_date is null"; ;
            DataTable dtRegFee = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(regFeeSql);
            if (dtRegFee != null && dtRegFee.Rows.Count > 0)
            {
                XmlElement element9 = xmlRes.CreateNode("RegCost", dtRegFee.Rows[0]["PRICE"].ToString());//挂号费
                element2.AppendChild(element9);
            }
            else
            {
                XmlElement element9 = xmlRes.CreateNode("RegCost", "0.00");//挂号费
                element2.AppendChild(element9);
            }

            // This uses the same lookup as the registration fee but for the '诊疗费' charge item,
            // with the same first-row and empty-versus-"0.00" behaviour.
            string diagFeeSql = @"SELECT  A.CHARGE_ITEM,B.PRICE  FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(drow["CLINIC_TYPE"].ToString()) + @"' AND A.CHARGE_ITEM='诊疗费' and stop_date is null";
            DataTable dtDiagFee = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(diagFeeSql);
            if (dtDiagFee != null && dtDiagFee.Rows.Count > 0)
            {
                XmlElement element10 = xmlRes.CreateNode("DiagCost", dtDiagFee.Rows[0]["PRICE"].ToString());//诊疗费
                element2.AppendChild(element10);
            }
            else
            {
                XmlElement element10 = xmlRes.CreateNode("DiagCost", "0.00");//诊疗费
                element2.AppendChild(element10);
            }

            // OtherCost is taken straight from the row with no lookup and no default.
            XmlElement element11 = xmlRes.CreateNode("OtherCost", drow["OTHER_FEE"].ToString());//其他费
            element2.AppendChild(element11);

            // The period text is mapped to a fixed time range; for example "上午" gives
            // "07:00-12:00" and "下午" gives "14:00-17:00". A value not listed in any case adds no
            // ClinicTime element at all, so that Item has one field fewer.
            string VISIT_TIME_DESC = drow["VISIT_TIME_DESC"].ToString();
            switch (VISIT_TIME_DESC)
            {
                // Empty text, "空" and "停诊" all give an empty ClinicTime.
                case "":
                case "空":
                    XmlElement element12 = xmlRes.CreateNode("ClinicTime", "");
                    element2.AppendChild(element12);
                    break;
                case "昼夜":
                    XmlElement element13 = xmlRes.CreateNode("ClinicTime", "00:00-24:00");
                    element2.AppendChild(element13);
                    break;
                case "上午":
                    XmlElement element14 = xmlRes.CreateNode("ClinicTime", "07:00-12:00");
                    element2.AppendChild(element14);
                    break;
                case "白天":
                    XmlElement element15 = xmlRes.CreateNode("ClinicTime", "07:00-17:00");
                    element2.AppendChild(element15);
                    break;
                case "下午":
                    XmlElement element16 = xmlRes.CreateNode("ClinicTime", "14:00-17:00");
                    element2.AppendChild(element16);
                    break;
                case "停诊":
                    XmlElement element17 = xmlRes.CreateNode("ClinicTime", "");//看诊时段
                    element2.AppendChild(element17);
                    break;
            }

            // RegFlow is the row's CLINIC_NO.
            XmlElement element18 = xmlRes.CreateNode("RegFlow", drow["CLINIC_NO"].ToString());//挂号流水号
            element2.AppendChild(element18);

            // MedType, DiagCode and DiagName are always empty here; they are written only to keep
            // the Item shape fixed.
            XmlElement element19 = xmlRes.CreateNode("MedType", "");//医保类型
            element2.AppendChild(element19);

            XmlElement element20 = xmlRes.CreateNode("DiagCode", "");//就诊病种编码
            element2.AppendChild(element20);

            XmlElement element21 = xmlRes.CreateNode("DiagName", "");//就诊病种名称
            element2.AppendChild(element21);

            // The Item is attached only after all its children, so each Item reaches the List
            // fully built.
            element1.AppendChild(element2);
        }
        #endregion

        #endregion

        #endregion
    }
}
