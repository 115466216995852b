/*
 * Answers a self-service query for the doctors scheduled in one department on one date. It reads
 * filter values from the request XML and runs two queries with the same conditions against the
 * staff schedule view. Rows from the distinct query only decide between the success and failure
 * replies. Each row of the full query becomes an Item, filled from per-row lookups of quota
 * counts, the summed fee and the fee detail lines. The success, no-match and exception paths all
 * emit ResultCode, ErrorMsg and a List of the same layout. The request and reply are logged before
 * the serialized reply is returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;
using DataModel;
using Oracle.ManagedDataAccess.Client;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {

        #region 302 查询医生列表（自助机）

        /// <summary>
        /// Takes the whole request as one XML string and returns an XML string. Errors raised
        /// inside the try reach the caller only as a ResultCode of -1 with the exception text in
        /// ErrorMsg.
        /// </summary>
        [WebMethod(Description = "查询医生列表")]
        public string QueryDoctorList(string strXML)
        {
            // The reply document is created before the try, so the catch block can still fill it
            // and the log call at the end can serialize it whichever path ran.
            ToXML stringxml = new ToXML();
            stringxml.CreatXml();
            try
            {
                ToXML xml = new ToXML();
                // Parsing sits inside the try, so anything this step throws is reported through
                // the catch branch rather than escaping the web method.
                xml.CreatXml(strXML);

                string sTransCode = xml.GetFirstValue("Request/TransCode");
                // The date is placed inside TO_DATE with a 'yyyy-mm-dd' mask, so it must arrive as
                // year-month-day text such as 2020-01-31. A date the database cannot convert
                // raises an error that ends in the catch branch.
                string sDate = xml.GetFirstValue("Request/Date");
                string sRegTypeID = xml.GetFirstValue("Request/RegTypeID");
                string sRegScheduleCode = xml.GetFirstValue("Request/RegScheduleCode");
                string timedesc = "";
                // A non-blank schedule code must be an integer, which is turned into the name of a
                // RegistrationType member and matched against TIME_DESC. Int32.Parse throws on
                // text such as "A1", which ends in the catch. An integer with no matching member
                // makes Enum.GetName return null, and the session filter is then skipped as if no
                // code were given.
                if (!string.IsNullOrWhiteSpace(sRegScheduleCode))
                {
                    timedesc = Enum.GetName(typeof(DataModel.EnumModel.clsEnum.RegistrationType), Int32.Parse(sRegScheduleCode));
                }
                string sDepartmentID = xml.GetFirstValue("Request/DepartmentID");
                string sUserID = xml.GetFirstValue("Request/UserID");

                // Selects only distinct doctor codes. The rows are never read; a non-empty result
                // is the sole test for the success branch below.
                string ssql = "   select DISTINCT DOCTOR\r\n                  from V_STAFF_DICT_DR\r\n                 WHERE CLINIC_DATE = TO_DATE('" + EscapeSqlLiteral(sDate) + "', 'yyyy-mm-dd')\r\n                   AND DEPT_CODE = '" + EscapeSqlLiteral(sDepartmentID) + "'  ";
                // Optional filters are appended only for non-blank input. This query and the one
                // that follows must receive identical conditions, or the success test and the
                // listed items could disagree.
                if (!string.IsNullOrWhiteSpace(sRegTypeID))
                {
                    ssql += " and CLINIC_TYPE = '" + EscapeSqlLiteral(sRegTypeID) + "'";
                }
                if (!string.IsNullOrWhiteSpace(timedesc))
                {
                    ssql += " AND TIME_DESC = '" + EscapeSqlLiteral(timedesc) + "'";
                }
                // Returns full schedule rows without DISTINCT, and each row becomes its own Item.
                // A doctor who has several rows for the same date and department therefore appears
                // once per row, for example once per session.
                string lssql = "  select *\r\n                 from V_STAFF_DICT_DR\r\n                WHERE CLINIC_DATE = TO_DATE('" + EscapeSqlLiteral(sDate) + "', 'yyyy-mm-dd')\r\n                  AND DEPT_CODE = '" + EscapeSqlLiteral(sDepartmentID) + "'";
                if (!string.IsNullOrWhiteSpace(sRegTypeID))
                {
                    lssql += " and CLINIC_TYPE = '" + EscapeSqlLiteral(sRegTypeID) + "'";
                }
                if (!string.IsNullOrWhiteSpace(timedesc))
                {
                    lssql += " AND TIME_DESC = '" + EscapeSqlLiteral(timedesc) + "'";
                }
                // Both queries run before any result is checked, so a database error in either one
                // skips every reply element of the normal paths and lands in the catch.
                DataTable dt = ToOracle.ExecuteSqlToDT(ssql);
                DataTable tbSource = ToOracle.ExecuteSqlToDT(lssql);

                // A null table or zero rows from the distinct query selects the failure reply,
                // with ResultCode -1 and a single empty placeholder Item.
                if (dt != null && dt.Rows.Count > 0)
                {
                    // ResultCode and ErrorMsg are added before the List, so they come first under
                    // the response node.
                    XmlElement ResultCode = stringxml.CreateNode("ResultCode", "0");
                    stringxml.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = stringxml.CreateNode("ErrorMsg", "成功查询医生列表！");
                    stringxml.SetNodeValue("response", ErrorMsg);
                    XmlElement List = stringxml.CreateNode("List");
                    // Each schedule row yields one Item whose children are added in a fixed order:
                    // DoctorID, DoctorName, FeeType, ScheduleTime, RegCount, LimitCount,
                    // WaitCount, DoctorLevel, TotalCost, then List1.
                    for (int i = 0; i < tbSource.Rows.Count; i++)
                    {
                        DataRow dr = tbSource.Rows[i];
                        XmlElement Item = stringxml.CreateNode("Item");
                        //医生编码
                        XmlElement DoctorID = stringxml.CreateNode("DoctorID", dr["doctor"].ToString());
                        Item.AppendChild(DoctorID);
                        //医生姓名
                        XmlElement DoctorName = stringxml.CreateNode("DoctorName", dr["name"].ToString());
                        Item.AppendChild(DoctorName);
                        //挂号类别
                        XmlElement FeeType = stringxml.CreateNode("FeeType", dr["clinic_label"].ToString());
                        Item.AppendChild(FeeType);
                        //班次
                        string ScheduleTime = dr["time_desc"].ToString();
                        // Turns the stored session text into display text with hours. Blank text
                        // and the empty marker both map to the no-arrangement text. The stop value
                        // maps to the stopped text.
                        switch (dr["time_desc"].ToString())
                        {
                            case "":
                            case "空":
                                XmlElement areSchedule_1 = stringxml.CreateNode("ScheduleTime", "没有安排");
                                Item.AppendChild(areSchedule_1);
                                break;
                            case "昼夜":
                                XmlElement areSchedule_2 = stringxml.CreateNode("ScheduleTime", "昼夜(7:00-24:00)");
                                Item.AppendChild(areSchedule_2);
                                break;
                            case "上午":
                                XmlElement areSchedule_3 = stringxml.CreateNode("ScheduleTime", "上午(7:00-12:00)");
                                Item.AppendChild(areSchedule_3);
                                break;
                            case "白天":
                                XmlElement areSchedule_4 = stringxml.CreateNode("ScheduleTime", "白天(7:00-17:00)");
                                Item.AppendChild(areSchedule_4);
                                break;
                            case "下午":
                                XmlElement areSchedule_5 = stringxml.CreateNode("ScheduleTime", "下午(14:00-17:00)");
                                Item.AppendChild(areSchedule_5);
                                break;
                            case "停诊":
                                XmlElement areSchedule_6 = stringxml.CreateNode("ScheduleTime", "停止安排");
                                Item.AppendChild(areSchedule_6);
                                break;
                            case "夜间":
                                XmlElement areSchedule_7 = stringxml.CreateNode("ScheduleTime", "夜间(20:00-08:00)");
                                Item.AppendChild(areSchedule_7);
                                break;
                            // Any session text not listed above is still shown as stopped, with
                            // the raw value appended in brackets so it stays visible. For example,
                            // a raw value X becomes 停止安排【其它排班】【X】.
                            default:
                                XmlElement ScheduleTimes = stringxml.CreateNode("ScheduleTime", "停止安排【其它排班】【" + dr["time_desc"].ToString() + "】");
                                Item.AppendChild(ScheduleTimes);
                                break;
                        }
                        //获取剩余号量
                        string quotaSql = "select * from  clinic_for_regist  where clinic_date=to_date('" + DateTime.Parse(dr["clinic_date"].ToString()).ToString("yyyy-MM-dd") + "','yyyy-mm-dd') and clinic_label = '" + EscapeSqlLiteral(dr["clinic_label"].ToString()) + "' and time_desc = '" + EscapeSqlLiteral(dr["time_desc"].ToString()) + "'";
                        // The quota row is matched by this row's clinic date, clinic label and
                        // session, not by doctor. DateTime.Parse reformats clinic_date to
                        // yyyy-MM-dd first and throws if the value cannot be parsed as a date.
                        DataTable dtQuota = ToOracle.ExecuteSqlToDT(quotaSql);
                        // Without a quota row, RegCount, LimitCount and WaitCount are all written
                        // as 0.
                        if (dtQuota != null && dtQuota.Rows.Count > 0)
                        {
                            //已挂号数 挂号限额+预约限额
                            int RegistrationLimits = 0;
                            int AppointmentLimits = 0;
                            int RegistrationNum = 0;
                            int AppointmentNum = 0;
                            int CurrentNo = 0;
                            // Only the first quota row is read. TryParse leaves a count at 0 when
                            // its column is null or not an integer, so a missing value is treated
                            // as zero.
                            Int32.TryParse(dtQuota.Rows[0]["REGISTRATION_LIMITS"].ToString(), out RegistrationLimits);
                            Int32.TryParse(dtQuota.Rows[0]["APPOINTMENT_LIMITS"].ToString(), out AppointmentLimits);
                            Int32.TryParse(dtQuota.Rows[0]["REGISTRATION_NUM"].ToString(), out RegistrationNum);
                            Int32.TryParse(dtQuota.Rows[0]["APPOINTMENT_NUM"].ToString(), out AppointmentNum);
                            Int32.TryParse(dtQuota.Rows[0]["CURRENT_NO"].ToString(), out CurrentNo);
                            // RegCount carries the combined capacity, registration limit plus
                            // appointment limit. For example, limits of 20 and 10 give 30.
                            XmlElement RegCount = stringxml.CreateNode("RegCount", (RegistrationLimits + AppointmentLimits).ToString());
                            Item.AppendChild(RegCount);
                            // A combined limit of zero or less is treated as unlimited, and
                            // LimitCount is then written as 10000.
                            if (RegistrationLimits + AppointmentLimits > 0)
                            {
                                // LimitCount is the combined limit minus CURRENT_NO plus 1. With
                                // limits 20 and 10 and CURRENT_NO 25, the result is 30 - 25 + 1 =
                                // 6. Once CURRENT_NO passes the limit, for example 31 against 30,
                                // the difference turns negative and 0 is written instead.
                                if ((RegistrationLimits + AppointmentLimits - CurrentNo) >= 0)
                                {
                                    XmlElement LimitCount = stringxml.CreateNode("LimitCount", (RegistrationLimits + AppointmentLimits - CurrentNo + 1).ToString());
                                    Item.AppendChild(LimitCount);
                                }
                                else
                                {
                                    XmlElement LimitCount = stringxml.CreateNode("LimitCount", "0");
                                    Item.AppendChild(LimitCount);
                                }
                            }
                            else
                            {
                                XmlElement LimitCount = stringxml.CreateNode("LimitCount", "10000");
                                Item.AppendChild(LimitCount);
                            }
                            // WaitCount is not computed from any table and is always 0.
                            XmlElement WaitCount = stringxml.CreateNode("WaitCount", "0");
                            Item.AppendChild(WaitCount);
                        }
                        else
                        {
                            XmlElement RegCount = stringxml.CreateNode("RegCount", "0");
                            Item.AppendChild(RegCount);
                            XmlElement LimitCount = stringxml.CreateNode("LimitCount", "0");
                            Item.AppendChild(LimitCount);
                            XmlElement WaitCount = stringxml.CreateNode("WaitCount", "0");
                            Item.AppendChild(WaitCount);
                        }
                        //医生级别
                        XmlElement DoctorLevel = stringxml.CreateNode("DoctorLevel", dr["title"].ToString());
                        Item.AppendChild(DoctorLevel);
                        //总费用
                        string priceSql = @"SELECT  sum(B.price) price FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(dr["clinic_type"].ToString()) + "' and stop_date is null";
                        // SUM with no GROUP BY returns one row even when no setting matches. Its
                        // price is then null, which becomes empty text, so TotalCost can be blank
                        // rather than 0.00.
                        DataTable dtPrice = ToOracle.ExecuteSqlToDT(priceSql);
                        // The 0.00 fallback is used only when the lookup returns no table or no
                        // rows.
                        if (dtPrice != null && dtPrice.Rows.Count > 0)
                        {
                            XmlElement TotalCost = stringxml.CreateNode("TotalCost", dtPrice.Rows[0]["price"].ToString());
                            Item.AppendChild(TotalCost);
                        }
                        else
                        {
                            XmlElement TotalCost = stringxml.CreateNode("TotalCost", "0.00");
                            Item.AppendChild(TotalCost);
                        }

                        //费用信息
                        string ssqlxq = @"SELECT  B.*,A.charge_item FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                            ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(dr["clinic_type"].ToString()) + "' and stop_date is null";
                        // Joins the same clinic-type settings to the price list, this time row by
                        // row, with the setting's charge item name. Each row becomes one fee
                        // detail line.
                        DataTable dtxq = ToOracle.ExecuteSqlToDT(ssqlxq);
                        XmlElement List1 = stringxml.CreateNode("List1");
                        if (dtxq != null && dtxq.Rows.Count > 0)
                        {
                            // Each detail line has a fixed quantity of 1. Both the due and the
                            // received amounts equal the unit price, so they add up to the same
                            // figure as TotalCost.
                            for (int d = 0; d < dtxq.Rows.Count; d++)
                            {
                                DataRow drxq = dtxq.Rows[d];
                                XmlElement Item1 = stringxml.CreateNode("Item1");
                                //费用明细编码
                                XmlElement FeeID = stringxml.CreateNode("FeeID", drxq["item_code"].ToString());
                                Item1.AppendChild(FeeID);
                                //费用明细名称
                                XmlElement FeeName = stringxml.CreateNode("FeeName", drxq["charge_item"].ToString());
                                Item1.AppendChild(FeeName);
                                //计价单位
                                XmlElement Unit = stringxml.CreateNode("Unit", drxq["units"].ToString());
                                Item1.AppendChild(Unit);
                                //数量
                                XmlElement Number = stringxml.CreateNode("Number", "1");
                                Item1.AppendChild(Number);
                                //单价
                                XmlElement Price = stringxml.CreateNode("Price", drxq["price"].ToString());
                                Item1.AppendChild(Price);
                                //应收金额
                                XmlElement ShouldMoney = stringxml.CreateNode("ShouldMoney", drxq["price"].ToString());
                                Item1.AppendChild(ShouldMoney);
                                //实收金额
                                XmlElement ActualMoney = stringxml.CreateNode("ActualMoney", drxq["price"].ToString());
                                Item1.AppendChild(ActualMoney);
                                List1.AppendChild(Item1);
                            }
                        }
                        else
                        {
                            // When there are no detail rows, one Item1 with empty fields is still
                            // added, so List1 never arrives without children.
                            XmlElement Item1 = stringxml.CreateNode("Item1");
                            //费用明细编码
                            XmlElement FeeID = stringxml.CreateNode("FeeID", "");
                            Item1.AppendChild(FeeID);
                            //费用明细名称
                            XmlElement FeeName = stringxml.CreateNode("FeeName", "");
                            Item1.AppendChild(FeeName);
                            //计价单位
                            XmlElement Unit = stringxml.CreateNode("Unit", "");
                            Item1.AppendChild(Unit);
                            //数量
                            XmlElement Number = stringxml.CreateNode("Number", "");
                            Item1.AppendChild(Number);
                            //单价
                            XmlElement Price = stringxml.CreateNode("Price", "");
                            Item1.AppendChild(Price);
                            //应收金额
                            XmlElement ShouldMoney = stringxml.CreateNode("ShouldMoney", "");
                            Item1.AppendChild(ShouldMoney);
                            //实收金额
                            XmlElement ActualMoney = stringxml.CreateNode("ActualMoney", "");
                            Item1.AppendChild(ActualMoney);
                            List1.AppendChild(Item1);
                        }
                        // List1 is appended last, after the quota and price elements, which keeps
                        // the child order listed above.
                        Item.AppendChild(List1);
                        List.AppendChild(Item);
                    }
                    // The List is attached only after every row is processed, so an exception
                    // inside the loop leaves it off the response node.
                    stringxml.SetNodeValue("response", List);
                }
                else
                {
                    // On no match, the reply still holds one Item with every field present but
                    // empty, the same layout as a real result. A reader of the reply can then walk
                    // it without checking whether each node exists.
                    XmlElement ResultCode = stringxml.CreateNode("ResultCode", "-1");
                    stringxml.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsg = stringxml.CreateNode("ErrorMsg", "查询医生列表失败！");
                    stringxml.SetNodeValue("response", ErrorMsg);
                    XmlElement List = stringxml.CreateNode("List");
                    XmlElement Item = stringxml.CreateNode("Item");
                    //医生编码
                    XmlElement DoctorID = stringxml.CreateNode("DoctorID", "");
                    Item.AppendChild(DoctorID);
                    //医生姓名
                    XmlElement DoctorName = stringxml.CreateNode("DoctorName", "");
                    Item.AppendChild(DoctorName);
                    //挂号类别
                    XmlElement FeeType = stringxml.CreateNode("FeeType", "");
                    Item.AppendChild(FeeType);
                    //班次
                    XmlElement ScheduleTime = stringxml.CreateNode("ScheduleTime", "");
                    Item.AppendChild(ScheduleTime);
                    //已挂号数
                    XmlElement RegCount = stringxml.CreateNode("RegCount", "");
                    Item.AppendChild(RegCount);
                    //限挂号数
                    XmlElement LimitCount = stringxml.CreateNode("LimitCount", "");
                    Item.AppendChild(LimitCount);
                    //候诊数
                    XmlElement WaitCount = stringxml.CreateNode("WaitCount", "");
                    Item.AppendChild(WaitCount);
                    //医生级别
                    XmlElement DoctorLevel = stringxml.CreateNode("DoctorLevel", "");
                    Item.AppendChild(DoctorLevel);
                    //总费用
                    XmlElement TotalCost = stringxml.CreateNode("TotalCost", "");
                    Item.AppendChild(TotalCost);
                    XmlElement List1 = stringxml.CreateNode("List1");
                    XmlElement Item1 = stringxml.CreateNode("Item1");
                    //费用明细编码
                    XmlElement FeeID = stringxml.CreateNode("FeeID", "");
                    Item1.AppendChild(FeeID);
                    //费用明细名称
                    XmlElement FeeName = stringxml.CreateNode("FeeName", "");
                    Item1.AppendChild(FeeName);
                    //计价单位
                    XmlElement Unit = stringxml.CreateNode("Unit", "");
                    Item1.AppendChild(Unit);
                    //数量
                    XmlElement Number = stringxml.CreateNode("Number", "");
                    Item1.AppendChild(Number);
                    //单价
                    XmlElement Price = stringxml.CreateNode("Price", "");
                    Item1.AppendChild(Price);
                    //应收金额
                    XmlElement ShouldMoney = stringxml.CreateNode("ShouldMoney", "");
                    Item1.AppendChild(ShouldMoney);
                    //实收金额
                    XmlElement ActualMoney = stringxml.CreateNode("ActualMoney", "");
                    Item1.AppendChild(ActualMoney);
                    List1.AppendChild(Item1);
                    Item.AppendChild(List1);
                    List.AppendChild(Item);
                    stringxml.SetNodeValue("response", List);
                }
            }
            catch (Exception e)
            {
                // Any exception, including a bad schedule code, an unparsable date or a database
                // error, ends here. The reply gets ResultCode -1, and ErrorMsg holds the full
                // exception text with its stack trace.
                XmlElement ResultCode = stringxml.CreateNode("ResultCode", "-1");
                stringxml.SetNodeValue("response", ResultCode);
                XmlElement ErrorMsg = stringxml.CreateNode("ErrorMsg", "系统错误：" + e.ToString());
                stringxml.SetNodeValue("response", ErrorMsg);
                // The same empty placeholder Item as in the no-match branch is built here, so even
                // a failed call returns the usual layout.
                XmlElement List = stringxml.CreateNode("List");
                XmlElement Item = stringxml.CreateNode("Item");
                //医生编码
                XmlElement DoctorID = stringxml.CreateNode("DoctorID", "");
                Item.AppendChild(DoctorID);
                //医生姓名
                XmlElement DoctorName = stringxml.CreateNode("DoctorName", "");
                Item.AppendChild(DoctorName);
                //挂号类别
                XmlElement FeeType = stringxml.CreateNode("FeeType", "");
                Item.AppendChild(FeeType);
                //班次
                XmlElement ScheduleTime = stringxml.CreateNode("ScheduleTime", "");
                Item.AppendChild(ScheduleTime);
                //已挂号数
                XmlElement RegCount = stringxml.CreateNode("RegCount", "");
                Item.AppendChild(RegCount);
                //限挂号数
                XmlElement LimitCount = stringxml.CreateNode("LimitCount", "");
                Item.AppendChild(LimitCount);
                //候诊数
                XmlElement WaitCount = stringxml.CreateNode("WaitCount", "");
                Item.AppendChild(WaitCount);
                //医生级别
                XmlElement DoctorLevel = stringxml.CreateNode("DoctorLevel", "");
                Item.AppendChild(DoctorLevel);
                //总费用
                XmlElement TotalCost = stringxml.CreateNode("TotalCost", "");
                Item.AppendChild(TotalCost);
                XmlElement List1 = stringxml.CreateNode("List1");
                XmlElement Item1 = stringxml.CreateNode("Item1");
                //费用明细编码
                XmlElement FeeID = stringxml.CreateNode("FeeID", "");
                Item1.AppendChild(FeeID);
                //费用明细名称
                XmlElement FeeName = stringxml.CreateNode("FeeName", "");
                Item1.AppendChild(FeeName);
                //计价单位
                XmlElement Unit = stringxml.CreateNode("Unit", "");
                Item1.AppendChild(Unit);
                //数量
                XmlElement Number = stringxml.CreateNode("Number", "");
                Item1.AppendChild(Number);
                //单价
                XmlElement Price = stringxml.CreateNode("Price", "");
                Item1.AppendChild(Price);
                //应收金额
                XmlElement ShouldMoney = stringxml.CreateNode("ShouldMoney", "");
                Item1.AppendChild(ShouldMoney);
                //实收金额
                XmlElement ActualMoney = stringxml.CreateNode("ActualMoney", "");
                Item1.AppendChild(ActualMoney);
                List1.AppendChild(Item1);
                Item.AppendChild(List1);
                List.AppendChild(Item);
                stringxml.SetNodeValue("response", List);
            }
            // Logging runs after all three paths, so every call records both the raw request and
            // the final reply. Serialization runs twice: once for the log and once for the return
            // value.
            AddLog.AddTxt("接口名称：QueryDoctorList" + "入参：" + strXML + "出参：" + stringxml.GetXmlString(), "接口出入参", "Log");
            return stringxml.GetXmlString();
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside its quoted SQL literal. For example,
        /// a'b becomes a''b. A null input returns null, which string concatenation then treats as
        /// empty text.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
    }
}
