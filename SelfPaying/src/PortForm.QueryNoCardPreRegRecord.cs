/*
 * Answers the 3030 query by reading an ID number and a date range from the request XML, finding
 * matching visit rows in clinic_master, and returning them as Item elements inside a response
 * document. Each visit row is filled in by separate lookups of the department name, the doctor
 * name and two prices keyed on the clinic type. The reply document tx is created before the try
 * block, so the success path, the empty-result path and the exception path all write into the same
 * document. The request and the finished reply are logged together before the XML string is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Xml;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        #region 无卡预约挂号查询(3030)
        /// <summary>
        /// 无卡预约挂号查询
        /// </summary>
        /// <param name="strXML">
        ///<![CDATA[
        ///<?xml version="1.0" encoding="GBK"?>
        ///<Request>
        /// <TransCode>3030</TransCode>
        /// <CardID></CardID>
        /// <StartDate>2019-03-11</StartDate>
        /// <EndDate>2019-04-01</EndDate>
        /// <UserID>001</UserID>
        ///</Request>]]>
        /// </param>
        /// <returns>
        /// <![CDATA[
        ///<response>
        ///<ResultCode>0</ResultCode>
        ///<ErrorMsg>预约挂号查询成功</ErrorMsg>
        ///<List>
        /// <Item>
        ///    <DepartmentName>专家门诊</DepartmentName>
        ///    <ScheduleID>专家门诊</ScheduleID>
        ///<BookDate>2019-03-22 14:12:00</BookDate>
        ///<Noon>上午</Noon>
        ///<DoctorName></DoctorName>
        ///<RegLevelName>全部</RegLevelName>
        ///<RegCost>10.00 </RegCost>
        ///<DiagCost>10.00 </DiagCost>
        ///<OtherCost>空</OtherCost>
        ///<ClinicTime>07:00-12:00</ClinicTime>
        ///<RegFlow>10</RegFlow>
        ///<MedType>科室</MedType>
        ///<DiagCode>空</DiagCode>
        ///<DiagName>空</DiagName>
        ///</Item>
        /// </List>
        /// </response>
        /// ]]>
        /// </returns>
        [WebMethod(Description = "无卡预约挂号查询3030")]
        public string QueryNoCardPreRegRecord(string strXML)
        {
            // tx is the outgoing reply and is kept apart from toxml, which only reads the request.
            // Creating tx outside the try block lets the catch block still add ResultCode,
            // ErrorMsg and a List to it.
            ToXML tx = new ToXML();
            tx.CreatXml();
            try
            {
                ToXML toxml = new ToXML();
                // Any exception raised while parsing or reading the request ends in the catch
                // block, which answers with ResultCode -1.
                toxml.CreatXml(strXML);
                string TransCode = toxml.GetFirstValue("Request/TransCode");//交易码 
                // The value is compared with id_no in pat_card_memo, not with a card number, so an
                // empty CardID only matches rows whose id_no equals the empty literal.
                string CardID = toxml.GetFirstValue("Request/CardID");//身份证号
                string StartDate = toxml.GetFirstValue("Request/StartDate");//开始时间
                string EndDate = toxml.GetFirstValue("Request/EndDate");//结束时间
                string UserID = toxml.GetFirstValue("Request/UserID");//用户ID

                // The subquery collects every patient_id linked to the ID number, so visits of all
                // those patients are returned together. Both date bounds are inclusive. TO_DATE
                // with the 'yyyy-mm-dd' mask yields midnight, so a VISIT_DATE later in the day on
                // EndDate falls outside the range. Rows are further limited to mode_code 'Z' and
                // registration_status '0'. Each request value passes through EscapeSqlLiteral
                // before it is concatenated into the SQL.
                string strSql = @" select * from clinic_master WHERE PATIENT_ID in (select  patient_id from  pat_card_memo  where  id_no='"+ EscapeSqlLiteral(CardID) + "') AND VISIT_DATE>=TO_DATE('"+EscapeSqlLiteral(StartDate)+"','yyyy-mm-dd') and VISIT_DATE<= TO_DATE('"+EscapeSqlLiteral(EndDate)+ "', 'yyyy-mm-dd') and mode_code='Z' and registration_status='0'";
                
                DataTable dtClinicMaster = ToOracle.ExecuteSqlToDT(strSql);
                // A null table and an empty table are handled the same way: both go to the else
                // branch, which reports -1 with one blank Item.
                if (dtClinicMaster != null && dtClinicMaster.Rows.Count > 0)
                {
                    // Children are appended in this order, so the reply lists ResultCode, then
                    // ErrorMsg, then List.
                    XmlElement xn = tx.CreateNode("ResultCode", "0");
                    tx.SetNodeValue("response", xn);
                    XmlElement msg = tx.CreateNode("ErrorMsg", "预约挂号查询成功！");
                    tx.SetNodeValue("response", msg);
                    XmlElement list = tx.CreateNode("List", null);
                    // Every visit row costs four more queries: department, doctor, registration
                    // fee and diagnosis fee. For example, three visits give 1 + 3 × 4 = 13
                    // database calls in total.
                    for (int i = 0; i < dtClinicMaster.Rows.Count; i++)
                    {
                        DataRow dr = dtClinicMaster.Rows[i];
                        XmlElement item = tx.CreateNode("Item", null);
                        // When no department matches VISIT_DEPT, DepartmentName is still appended,
                        // with an empty value, so every Item keeps the same element.
                        string sql = "select  * from  DEPT_DICT where dept_code='" + EscapeSqlLiteral(dr["VISIT_DEPT"].ToString()) + "'";
                        DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            XmlElement DepartmentName = tx.CreateNode("DepartmentName", dt.Rows[0]["DEPT_NAME"].ToString());
                            item.AppendChild(DepartmentName);
                        }
                        else
                        {
                            XmlElement DepartmentName = tx.CreateNode("DepartmentName","");
                            item.AppendChild(DepartmentName);
                        }
                        // ScheduleID takes SERIAL_NO. BookDate is VISIT_DATE turned into text by
                        // ToString, so if the column arrives as a DateTime, its format follows the
                        // server's current culture rather than a fixed pattern.
                        XmlElement ScheduleID = tx.CreateNode("ScheduleID", dr["SERIAL_NO"].ToString());
                        item.AppendChild(ScheduleID);
                        XmlElement BookDate = tx.CreateNode("BookDate", dr["VISIT_DATE"].ToString());
                        item.AppendChild(BookDate);
                        XmlElement Noon = tx.CreateNode("Noon", dr["VISIT_TIME_DESC"].ToString());
                        item.AppendChild(Noon);
                        // The DOCTOR column is matched against STAFF_DICT.USER_NAME. Only the
                        // first match's NAME is used, and no match gives an empty DoctorName.
                        string sqlDoctor = "SELECT  * FROM STAFF_DICT  WHERE USER_NAME='" + EscapeSqlLiteral(dr["DOCTOR"].ToString()) + "'";
                        DataTable dtDoctor = ToOracle.ExecuteSqlToDT(sqlDoctor);
                        if (dtDoctor != null && dtDoctor.Rows.Count > 0)
                        {
                            XmlElement DoctorName = tx.CreateNode("DoctorName", dtDoctor.Rows[0]["NAME"].ToString());
                            item.AppendChild(DoctorName);
                        }
                        else
                        {
                            XmlElement DoctorName = tx.CreateNode("DoctorName", "");
                            item.AppendChild(DoctorName);
                        }
                        // RegLevelName carries the raw CLINIC_TYPE value, which is also the key
                        // for the two fee queries below.
                        XmlElement RegLevelName = tx.CreateNode("RegLevelName", dr["CLINIC_TYPE"].ToString());
                        item.AppendChild(RegLevelName);
                        // Only the first row's PRICE is used if several settings match. Because of
                        // the LEFT JOIN, a setting row with no matching price yields DBNull, which
                        // turns into "" rather than "0.00". "0.00" appears only when there is no
                        // setting row at all.
                        string sqlFee = @"SELECT  A.CHARGE_ITEM,B.PRICE  FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(dr["CLINIC_TYPE"].ToString()) + "' AND A.CHARGE_ITEM='挂号费' and stop_date is null";
                        DataTable dtFee = ToOracle.ExecuteSqlToDT(sqlFee);
                        if (dtFee != null && dtFee.Rows.Count > 0)
                        {
                            XmlElement RegCost = tx.CreateNode("RegCost", dtFee.Rows[0]["PRICE"].ToString());
                            item.AppendChild(RegCost);
                        }
                        else
                        {
                            XmlElement RegCost = tx.CreateNode("RegCost", "0.00");
                            item.AppendChild(RegCost);
                        }
 
                        // Same query shape as the registration fee, but for the diagnosis charge
                        // item. It has the same first-row and DBNull rules.
                        string sqlDiagfee = @"SELECT  A.CHARGE_ITEM,B.PRICE  FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(dr["CLINIC_TYPE"].ToString()) + "' AND A.CHARGE_ITEM='诊疗费' and stop_date is null";
                        DataTable dtDiagfee = ToOracle.ExecuteSqlToDT(sqlDiagfee);
                        if (dtDiagfee != null && dtDiagfee.Rows.Count > 0)
                        {
                            XmlElement DiagCost = tx.CreateNode("DiagCost", dtDiagfee.Rows[0]["PRICE"].ToString());
                            item.AppendChild(DiagCost);
                        }
                        else
                        {
                            XmlElement DiagCost = tx.CreateNode("DiagCost","0.00");
                            item.AppendChild(DiagCost);
                        }
                        
                        // OtherCost is copied straight from OTHER_FEE without a lookup, so a null
                        // column gives an empty element.
                        XmlElement OtherCost = tx.CreateNode("OtherCost", dr["OTHER_FEE"].ToString());
                        item.AppendChild(OtherCost);
                        // Noon above holds the raw VISIT_TIME_DESC text, and this switch maps the
                        // same text to a fixed time span. For example, "下午" gives "14:00-17:00",
                        // while "停诊", "" and "空" give an empty span. Any other text matches no
                        // case, so no ClinicTime element is appended and that Item has one child
                        // fewer.
                        switch (dr["VISIT_TIME_DESC"].ToString())
                        { 
                        case "昼夜":
                                XmlElement ClinicTime0 = tx.CreateNode("ClinicTime", "00:00-24:00");
                                item.AppendChild(ClinicTime0);
                            break;
                        case "上午":
                                XmlElement ClinicTime1 = tx.CreateNode("ClinicTime", "07:00-12:00");
                                item.AppendChild(ClinicTime1);
                            break;
                        case "白天":
                                XmlElement ClinicTime2 = tx.CreateNode("ClinicTime", "07:00-17:00");
                                item.AppendChild(ClinicTime2);
                            break;
                        case "下午":
                                XmlElement ClinicTime3 = tx.CreateNode("ClinicTime", "14:00-17:00");
                                item.AppendChild(ClinicTime3);
                            break;
                        case "停诊":
                                XmlElement ClinicTime4 = tx.CreateNode("ClinicTime", "");
                                item.AppendChild(ClinicTime4);
                            break;
                        case "":
                        case "空":
                                XmlElement ClinicTime = tx.CreateNode("ClinicTime", "");
                                item.AppendChild(ClinicTime);
                            break;
                    }
                        // RegFlow takes CLINIC_NO from the visit row.
                        XmlElement RegFlow = tx.CreateNode("RegFlow", dr["CLINIC_NO"].ToString());
                        item.AppendChild(RegFlow);
                        // MedType, DiagCode and DiagName are sent empty for every row on this
                        // path, so the Item keeps the full element set of the reply layout.
                        XmlElement MedType = tx.CreateNode("MedType", "");
                        item.AppendChild(MedType);
                        XmlElement DiagCode = tx.CreateNode("DiagCode", "");
                        item.AppendChild(DiagCode);
                        XmlElement DiagName = tx.CreateNode("DiagName", "");
                        item.AppendChild(DiagName);
                       
                        list.AppendChild(item);
                    }
                    // The List is attached to the reply only after all Items are built. If an
                    // exception occurs inside the loop, this List is never attached, and the catch
                    // block adds its own List.
                    tx.SetNodeValue("response", list);
                }
                else
                {
                    // Reply when no visit matches: ResultCode -1 and one Item whose fields are all
                    // empty, so callers get the same element layout as on success. The fee fields
                    // here are "" rather than the "0.00" used when a fee lookup fails for a found
                    // visit.
                    XmlElement xn = tx.CreateNode("ResultCode", "-1");
                    tx.SetNodeValue("response", xn);
                    XmlElement msg = tx.CreateNode("ErrorMsg", "预约挂号查询失败！");
                    tx.SetNodeValue("response", msg);
                    XmlElement list = tx.CreateNode("List", null);
                    XmlElement item = tx.CreateNode("Item", null);
                    XmlElement DepartmentName = tx.CreateNode("DepartmentName", "");
                    item.AppendChild(DepartmentName);
                    XmlElement ScheduleID = tx.CreateNode("ScheduleID","");
                    item.AppendChild(ScheduleID);
                    XmlElement BookDate = tx.CreateNode("BookDate", "");
                    item.AppendChild(BookDate);
                    XmlElement Noon = tx.CreateNode("Noon", "");
                    item.AppendChild(Noon);
                    XmlElement DoctorName = tx.CreateNode("DoctorName", "");
                    item.AppendChild(DoctorName);
                    XmlElement RegLevelName = tx.CreateNode("RegLevelName", "");
                    item.AppendChild(RegLevelName);
                    XmlElement RegCost = tx.CreateNode("RegCost", "");
                    item.AppendChild(RegCost);
                    XmlElement DiagCost = tx.CreateNode("DiagCost", "");
                    item.AppendChild(DiagCost);
                    XmlElement OtherCost = tx.CreateNode("OtherCost", "");
                    item.AppendChild(OtherCost);
                    XmlElement ClinicTime = tx.CreateNode("ClinicTime", "");
                    item.AppendChild(ClinicTime);
                    XmlElement RegFlow = tx.CreateNode("RegFlow", "");
                    item.AppendChild(RegFlow);
                    XmlElement MedType = tx.CreateNode("MedType", "");
                    item.AppendChild(MedType);
                    XmlElement DiagCode = tx.CreateNode("DiagCode", "");
                    item.AppendChild(DiagCode);
                    XmlElement DiagName = tx.CreateNode("DiagName", "");
                    item.AppendChild(DiagName); 
                    list.AppendChild(item);
                    tx.SetNodeValue("response", list);
                }
            }
            catch (Exception ex)
            {
                // ErrorMsg receives ex.ToString(), so it carries the exception type, message and
                // stack trace. The placeholder Item below has the same empty layout as the
                // no-match branch.
                XmlElement xn = tx.CreateNode("ResultCode", "-1");
                tx.SetNodeValue("response", xn);
                XmlElement msg = tx.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                tx.SetNodeValue("response", msg);
                XmlElement list = tx.CreateNode("List", null);
                XmlElement item = tx.CreateNode("Item", null);
                XmlElement DepartmentName = tx.CreateNode("DepartmentName", "");
                item.AppendChild(DepartmentName);
                XmlElement ScheduleID = tx.CreateNode("ScheduleID", "");
                item.AppendChild(ScheduleID);
                XmlElement BookDate = tx.CreateNode("BookDate", "");
                item.AppendChild(BookDate);
                XmlElement Noon = tx.CreateNode("Noon", "");
                item.AppendChild(Noon);
                XmlElement DoctorName = tx.CreateNode("DoctorName", "");
                item.AppendChild(DoctorName);
                XmlElement RegLevelName = tx.CreateNode("RegLevelName", "");
                item.AppendChild(RegLevelName);
                XmlElement RegCost = tx.CreateNode("RegCost", "");
                item.AppendChild(RegCost);
                XmlElement DiagCost = tx.CreateNode("DiagCost", "");
                item.AppendChild(DiagCost);
                XmlElement OtherCost = tx.CreateNode("OtherCost", "");
                item.AppendChild(OtherCost);
                XmlElement ClinicTime = tx.CreateNode("ClinicTime", "");
                item.AppendChild(ClinicTime);
                XmlElement RegFlow = tx.CreateNode("RegFlow", "");
                item.AppendChild(RegFlow);
                XmlElement MedType = tx.CreateNode("MedType", "");
                item.AppendChild(MedType);
                XmlElement DiagCode = tx.CreateNode("DiagCode", "");
                item.AppendChild(DiagCode);
                XmlElement DiagName = tx.CreateNode("DiagName", "");
                item.AppendChild(DiagName); 
                list.AppendChild(item);
                tx.SetNodeValue("response", list);
            }
            #region 记录日志

            // Runs after every path, including the catch, so each call writes one log entry with
            // the raw request and the serialized reply.
            AddLog.AddTxt("接口名称：QueryNoCardPreRegRecord" +
             "入参：" + strXML + "出参：" + tx.GetXmlString(), "接口出入参", "Log");

            #endregion
            // The reply is serialized again for the return value. No node is added between the log
            // call and this line.
            return tx.GetXmlString();
        }
        #endregion
    }
}
