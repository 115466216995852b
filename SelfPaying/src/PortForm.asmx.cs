/*
 * Exposes the SOAP method register, which books or cancels an outpatient appointment in an Oracle
 * clinic database from an XML request and answers in XML. The request's hisRegisterCode is
 * resolved through CLINIC_FOR_REGIST_LS to an underscore-joined date, clinic label and time
 * segment. regState "1" cancels: the active clinic_master row found by trade number is deleted and
 * one schedule slot is released. Any other value books: the patient is found or created by
 * holderNum, the schedule is checked, and the new visit's statements run as one ExecuteSqlIn
 * batch. Each outcome, including exceptions raised inside the main try block, is written into the
 * single response document xmlF.
 */
using SystemModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;

namespace SelfPaying
{
    /// <summary>
    /// Summary description for PortForm
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Services.Protocols.SoapDocumentService(RoutingStyle = System.Web.Services.Protocols.SoapServiceRoutingStyle.RequestElement)]
    public partial class PortForm : System.Web.Services.WebService
    {
        private string strKey = "YOUR_KEY";
        private string strID = "YOUR_ID";
        private string strPassWord = "YOUR_PASSWORD";
        /// <summary>
        /// Field initializer, so the timestamp is taken once when the service instance is
        /// constructed, not at each call, and is kept in yyyy/MM/dd HH:mm:ss form.
        /// </summary>
        public string strDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
        private string strRetXml { get; set; }

        /// <summary>
        /// Reads root/input/info from strXML and always answers with a root holding a state element
        /// (success attribute, stateCode, stateInfo) followed by an output element. regState "1"
        /// runs the cancel branch, which returns before the booking code. Any other value runs the
        /// booking branch. Both branches first need a CLINIC_FOR_REGIST_LS row for hisRegisterCode.
        /// All failures return stateCode "-1" and success "false". Successes return stateCode "0"
        /// and fill output from the clinic_master row that was touched.
        /// </summary>
        [WebMethod(Description = "锁定解锁号源")]
        public string register(string strXML)
        {
            // Trimming first means a request of only whitespace counts as empty and takes the
            // early empty-input branch instead of reaching the XML parser.
            strXML = strXML.Trim();
            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register入参：" + strXML, "接口出入参", "register");
            // xmlF is the one response document for the whole call. Every branch appends its state
            // element and then its output element under "root" through SetNodeValue, and callers
            // read them in that order, so state must be added before output.
            SystemModel.DisposeModel.ToXML xmlF = new SystemModel.DisposeModel.ToXML();
            xmlF.CreatXml();
            // Empty input is rejected before any database work. The output children are present
            // but empty, so callers always see the same element set.
            if (strXML.Length <= 0)
            {
                // The error state block has success="false", stateCode "-1" and a message in
                // stateInfo. Each other error branch below repeats this shape with only the
                // message changed.
                System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                state.SetAttribute("success", "false");
                System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "接收数据为空，不允许办理业务！");
                state.AppendChild(stateCode);
                state.AppendChild(stateInfo);
                xmlF.SetNodeValue("root", state);

                // The output element always carries these fourteen children in this order:
                // regState, holderNum, name, putTime, hisNum, platNum, channelNum,
                // hisRegisterCode, numSlip, remainderMount, oldHisNum, oldPlatNum, oldChannelNum,
                // recordState. Every response path below builds the same list, empty where no
                // value applies.
                System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                System.Xml.XmlElement regState = xmlF.CreateNode("regState", "");
                output.AppendChild(regState);
                System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                output.AppendChild(holderNum);
                System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                output.AppendChild(name);
                System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                output.AppendChild(putTime);
                System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                output.AppendChild(hisNum);
                System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                output.AppendChild(platNum);
                System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                output.AppendChild(channelNum);
                System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                output.AppendChild(hisRegisterCode);
                System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                output.AppendChild(numSlip);
                System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                output.AppendChild(remainderMount);
                System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                output.AppendChild(oldHisNum);
                System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                output.AppendChild(oldPlatNum);
                System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                output.AppendChild(oldChannelNum);
                System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                output.AppendChild(recordState);
                xmlF.SetNodeValue("root", output);
                // The string is taken before logging, so the returned text and the logged text
                // come from the same finished document.
                string returnstr = xmlF.GetXmlString();
                SystemModel.DisposeModel.AddLog.AddTxt("接口名称：DoPreReg入参：" + strXML + "出参：" + xmlF.GetXmlString(), "接口出入参", "Log");
                return returnstr;
            }
            else
            {
                // webReturn starts as "0" so that, if an exception is thrown before regState is
                // read from the request, the catch block still has a value to echo into
                // output/regState.
                string webReturn = "0";
                try
                {
                    SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register入参：" + strXML, "接口出入参", "register");
                    SystemModel.DisposeModel.ToXML xmlRequest = new SystemModel.DisposeModel.ToXML();
                    // A second ToXML instance holds the parsed request, kept separate from xmlF so
                    // reads and writes never touch the same document. Malformed XML makes CreatXml
                    // throw, and the catch block then answers with the exception text.
                    xmlRequest.CreatXml(strXML);
                    //入参节点  3.2.     
                    string username = xmlRequest.GetFirstValue("root/input/info/ResidentInfo/name");
                    string sex = xmlRequest.GetFirstValue("root/input/info/ResidentInfo/sex");
                    string idcard = xmlRequest.GetFirstValue("root/input/info/ResidentInfo/id");
                    string phons = xmlRequest.GetFirstValue("root/input/info/ResidentInfo/phone");
                    string nation = xmlRequest.GetFirstValue("root/input/info/ResidentInfo/nation");
                    string channelCode = xmlRequest.GetFirstValue("root/input/info/channelCode");
                    string sHolderNum = xmlRequest.GetFirstValue("root/input/info/holderNum");
                    string sHisRegisterCode = xmlRequest.GetFirstValue("root/input/info/hisRegisterCode");
                    string platCode = xmlRequest.GetFirstValue("root/input/info/platCode");
                    string sPlatNum = xmlRequest.GetFirstValue("root/input/info/platNum");
                    string sChannelNum = xmlRequest.GetFirstValue("root/input/info/channelNum");
                    string sRegState = xmlRequest.GetFirstValue("root/input/info/regState");
                    string date = xmlRequest.GetFirstValue("root/input/info/date");
                    string timeSegment = xmlRequest.GetFirstValue("root/input/info/timeSegment");
                    string detailTime = xmlRequest.GetFirstValue("root/input/info/detailTime");
                    string sOldPlatNum = xmlRequest.GetFirstValue("root/input/info/oldPlatNum");
                    string sOldChannelNum = xmlRequest.GetFirstValue("root/input/info/oldChannelNum");


                    // By default the response echoes the new platform number, channel number and
                    // channel code exactly as the request sent them.
                    string rePlatNum = sPlatNum; string reChannelNum = sChannelNum;
                    string rechannelCode = channelCode;
                    // reOneCur holds the remaining-slot count as a string. It stays "0" unless a
                    // schedule row is found and the remainder is computed below, and it is later
                    // parsed with decimal.Parse to build remainderMount.
                    string reOneCur = "0";
                    webReturn = sRegState;
                    // On a cancel the old platform and channel numbers replace the new ones.
                    // rePlatNum is then both the trade number searched in clinic_master and the
                    // platNum echoed back.
                    if (webReturn.Equals("1")) { rePlatNum = sOldPlatNum; reChannelNum = sOldChannelNum; }

                    // hisRegisterCode is matched against CFRL_NEW_ID. The row found supplies
                    // CFRL_OLD_DESC, from which every later schedule and visit query takes its
                    // date, clinic label and time segment.
                    string sql = "select  *  from  CLINIC_FOR_REGIST_LS where CFRL_NEW_ID='" + EscapeSqlLiteral(sHisRegisterCode) + "'";
                    DataTable dt_ = null;
                    dt_ = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sql);
                    // Without this mapping row neither cancel nor booking can locate a schedule,
                    // so the call stops here. regState is still echoed so the caller can tell
                    // which operation failed.
                    if (dt_ == null || dt_.Rows.Count <= 0)
                    {
                        System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                        state.SetAttribute("success", "false");
                        System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                        System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "根据号【" + sHisRegisterCode + "】未查找到有效号源");
                        state.AppendChild(stateCode);
                        state.AppendChild(stateInfo);
                        xmlF.SetNodeValue("root", state);

                        System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                        System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                        output.AppendChild(regState);
                        System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                        output.AppendChild(holderNum);
                        System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                        output.AppendChild(name);
                        System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                        output.AppendChild(putTime);
                        System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                        output.AppendChild(hisNum);
                        System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                        output.AppendChild(platNum);
                        System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                        output.AppendChild(channelNum);
                        System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                        output.AppendChild(hisRegisterCode);
                        System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                        output.AppendChild(numSlip);
                        System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                        output.AppendChild(remainderMount);
                        System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                        output.AppendChild(oldHisNum);
                        System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                        output.AppendChild(oldPlatNum);
                        System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                        output.AppendChild(oldChannelNum);
                        System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                        output.AppendChild(recordState);
                        xmlF.SetNodeValue("root", output);

                        SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                        return xmlF.GetXmlString();
                    }

                    string sNewHisRegisterCode = sHisRegisterCode;
                    // CFRL_OLD_DESC is expected to be "date_label_time" with at least three
                    // underscore-separated parts. For example "D_L_T" gives date D, clinic label L
                    // and time segment T. Fewer parts make the later Split indexing throw, which
                    // the catch block turns into an error response.
                    string sOldHisRegisterCode = dt_.Rows[0]["CFRL_OLD_DESC"].ToString();

                    //处理取消业务
                    if (webReturn.Equals("1"))
                    {
                        //判断病人是否退号

                        List<string> listSql = new List<string>();
                        // Only rows with registration_status 0 count as an active booking. The
                        // lookup key is trade_no, which the booking path fills from rePlatNum, so
                        // a cancel finds the visit that was booked under its old platform number.
                        string sqlCountTNB = "select * from clinic_master  WHERE trade_no='" + EscapeSqlLiteral(rePlatNum) + "' and registration_status=0";
                        DataTable dt_TNB = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sqlCountTNB);
                        bool isNum = (dt_TNB != null && dt_TNB.Rows.Count > 0);
                        if (isNum)
                        {
                            // The date part gets " 00:00:01" appended before DateTime.Parse and is
                            // then reformatted to yyyy/MM/dd, so any date text DateTime.Parse
                            // accepts becomes the form used in the to_date masks below.
                            string jzDateStr = DateTime.Parse(sOldHisRegisterCode.Split('_')[0].ToString() + " 00:00:01").ToString("yyyy/MM/dd");
                            string cancelClinicLabel = sOldHisRegisterCode.Split('_')[1].ToString();
                            string cancelTimeDesc = sOldHisRegisterCode.Split('_')[2].ToString();
                            string returnstr = "";

                            // This schedule row is read only to compute the remaining-slot count
                            // for the response. The update that frees the slot is keyed on the
                            // clinic_master row's own date, label and time instead.
                            string sqlCount = @"select *
                                  from clinic_for_regist
                                 where clinic_date = to_date('" + jzDateStr + @"', 'yyyy/mm/dd')
                                   and clinic_label = '" + EscapeSqlLiteral(cancelClinicLabel) + @"'
                                   and time_desc = '" + EscapeSqlLiteral(cancelTimeDesc) + @"'";
                            DataTable dt_count = null;
                            dt_count = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sqlCount);
                            if (dt_count != null && dt_count.Rows.Count > 0)
                            {
                                string allLimit = "999";
                                string reRemainderMount = "0";
                                //当天具体时间的挂号限数
                                //无限制，根据预约数目
                                int registration_limits = 0;
                                int appointment_limits = 0;
                                int registration_num = 0;
                                int appointment_num = 0;
                                int current_no = 0;
                                // int.TryParse sets the out value to 0 when a column is null or
                                // not numeric, so a missing limit or counter counts as zero in the
                                // arithmetic below.
                                int.TryParse(dt_count.Rows[0]["REGISTRATION_LIMITS"].ToString(), out registration_limits);
                                int.TryParse(dt_count.Rows[0]["APPOINTMENT_LIMITS"].ToString(), out appointment_limits);
                                int.TryParse(dt_count.Rows[0]["REGISTRATION_NUM"].ToString(), out registration_num);
                                int.TryParse(dt_count.Rows[0]["APPOINTMENT_NUM"].ToString(), out appointment_num);
                                int.TryParse(dt_count.Rows[0]["CURRENT_NO"].ToString(), out current_no);

                                // Remaining = limits + 1 − current_no. For example, registration
                                // limit 20 and appointment limit 10 with CURRENT_NO 12 give 20 +
                                // 10 + 1 − 12 = 19.
                                if ((registration_limits + appointment_limits) > 0)
                                {
                                    reRemainderMount = (registration_limits + appointment_limits + 1 - current_no).ToString();
                                }
                                else
                                {
                                    // When both limits are zero or missing the remainder is
                                    // counted from a fixed 101. For example CURRENT_NO 5 gives 101
                                    // − 5 = 96.
                                    reRemainderMount = (101 - current_no).ToString();
                                }
                                // Negative results are clamped, so remainderMount is never
                                // reported below zero. For example limits totalling 30 with
                                // CURRENT_NO 40 give −9, which becomes "0".
                                if (decimal.Parse(reRemainderMount) < 0)
                                {
                                    reRemainderMount = "0";
                                }
                                reOneCur = reRemainderMount;
                            }

                            // The cancel decrements appointment_num and CURRENT_NO on the schedule
                            // row that matches the booked visit's VISIT_DATE, CLINIC_LABEL and
                            // VISIT_TIME_DESC, undoing the increments the booking path adds.
                            string sql_update = @"update clinic_for_regist
      set    appointment_num=appointment_num -1,CURRENT_NO=CURRENT_NO-1
                                            where  clinic_date=to_date('" + DateTime.Parse(dt_TNB.Rows[0]["VISIT_DATE"].ToString()).ToString("yyyy/MM/dd") + @"','yyyy/mm/dd')
                                            and    clinic_label='" + EscapeSqlLiteral(dt_TNB.Rows[0]["CLINIC_LABEL"].ToString()) + @"'
                                            and    time_desc='" + EscapeSqlLiteral(dt_TNB.Rows[0]["VISIT_TIME_DESC"].ToString()) + @"'";
                            listSql.Add(sql_update);
                            // The visit is removed from OUTP_WAIT_QUEUE only while
                            // WORKED_INDICATOR is 0. A queue entry already worked on is left in
                            // place.
                            string sql_update_wait = @"Delete From OUTP_WAIT_QUEUE
                                        Where VISIT_DATE =to_date('" + DateTime.Parse(dt_TNB.Rows[0]["VISIT_DATE"].ToString()).ToString("yyyy/MM/dd") + @"','yyyy/mm/dd') And VISIT_NO ='" + EscapeSqlLiteral(dt_TNB.Rows[0]["VISIT_NO"].ToString()) + @"'And WORKED_INDICATOR =0";
                            listSql.Add(sql_update_wait);

                            // The clinic_master delete is restricted to REGISTRATION_STATUS 0,
                            // matching the condition the active-booking lookup used.
                            string sql_update_del = @"Delete From Clinic_Master
                                            Where VISIT_DATE =to_date('" + DateTime.Parse(dt_TNB.Rows[0]["VISIT_DATE"].ToString()).ToString("yyyy/MM/dd") + @"','yyyy/MM/dd') And VISIT_NO ='" + EscapeSqlLiteral(dt_TNB.Rows[0]["VISIT_NO"].ToString()) + @"' And REGISTRATION_STATUS =0";
                            // The row is read here, before the batch runs, because the delete
                            // removes it. The success response takes NAME, CLINIC_NO and SERIAL_NO
                            // from this snapshot.
                            string sqlCount_nameS = @"SELECT   *  FROM  Clinic_Master  Where VISIT_DATE =to_date('" + DateTime.Parse(dt_TNB.Rows[0]["VISIT_DATE"].ToString()).ToString("yyyy/MM/dd") + @"','yyyy/MM/dd') And VISIT_NO ='" + EscapeSqlLiteral(dt_TNB.Rows[0]["VISIT_NO"].ToString()) + @"' And REGISTRATION_STATUS =0";
                            DataTable dtName = null;
                            dtName = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sqlCount_nameS);
                            listSql.Add(sql_update_del);

                            // The update and both deletes are queued in listSql and sent together
                            // in one ExecuteSqlIn call on a connection opened by InitDB and closed
                            // by CloseDB right after.
                            SystemModel.DisposeModel.ToOracleObj obj = new SystemModel.DisposeModel.ToOracleObj();
                            obj.InitDB(); int resultInsert = obj.ExecuteSqlIn(listSql);
                            obj.CloseDB();
                            // The cancel counts as written only when ExecuteSqlIn returns a value
                            // above zero. A zero or negative return gives the write-failure
                            // response.
                            bool succeeded = (resultInsert > 0);
                            if (succeeded)
                            {
                                System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                                state.SetAttribute("success", "true");
                                System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "0");
                                System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "取消预约成功！");
                                state.AppendChild(stateCode);
                                state.AppendChild(stateInfo);
                                xmlF.SetNodeValue("root", state);

                                System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                                System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                                output.AppendChild(regState);
                                System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", sHolderNum);
                                output.AppendChild(holderNum);
                                // These values come from the clinic_master snapshot read before
                                // the delete, since the row no longer exists once the batch has
                                // run.
                                System.Xml.XmlElement name = xmlF.CreateNode("name", dtName.Rows[0]["NAME"].ToString());
                                output.AppendChild(name);
                                System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                                output.AppendChild(putTime);

                                System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", dtName.Rows[0]["CLINIC_NO"].ToString());
                                output.AppendChild(hisNum);
                                // Here regState is "1", so platNum and channelNum echo the old
                                // numbers substituted at the start, and the booking-side fields
                                // hisRegisterCode, numSlip and remainderMount are left empty.
                                if (webReturn.Equals("1"))
                                {
                                    System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", rePlatNum);
                                    output.AppendChild(platNum);
                                    System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", reChannelNum);
                                    output.AppendChild(channelNum);
                                    System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                                    output.AppendChild(hisRegisterCode);
                                    System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                                    output.AppendChild(numSlip);
                                    System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                                    output.AppendChild(remainderMount);
                                }
                                else
                                {
                                    System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", sPlatNum);
                                    output.AppendChild(platNum);
                                    System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", sChannelNum);
                                    output.AppendChild(channelNum);
                                    System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", sHisRegisterCode);
                                    output.AppendChild(hisRegisterCode);
                                    System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", dtName.Rows[0]["SERIAL_NO"].ToString());
                                    output.AppendChild(numSlip);
                                    System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", (decimal.Parse(reOneCur) + decimal.One).ToString());
                                    output.AppendChild(remainderMount);
                                }

                                // For a cancel the old fields repeat the removed visit's CLINIC_NO
                                // and the request's old platform and channel numbers, and
                                // recordState is "20"; the other arm writes empty old fields and
                                // "22".
                                if (webReturn.Equals("1"))
                                {
                                    System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", dtName.Rows[0]["CLINIC_NO"].ToString());
                                    output.AppendChild(oldHisNum);
                                    System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", sOldPlatNum);
                                    output.AppendChild(oldPlatNum);
                                    System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", sOldChannelNum);
                                    output.AppendChild(oldChannelNum);
                                    System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "20");
                                    output.AppendChild(recordState);
                                }
                                else
                                {
                                    System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                                    output.AppendChild(oldHisNum);
                                    System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                                    output.AppendChild(oldPlatNum);
                                    System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                                    output.AppendChild(oldChannelNum);
                                    System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "22");
                                    output.AppendChild(recordState);
                                }
                                xmlF.SetNodeValue("root", output);
                                SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "取消挂号", "register");
                                return xmlF.GetXmlString();
                            }
                            else
                            {
                                // The batch ran but reported no affected rows, so the caller gets
                                // "-1" and empty output fields while regState still echoes "1".
                                System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                                state.SetAttribute("success", "false");
                                System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                                System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "取消预约失败！写入失败");
                                state.AppendChild(stateCode);
                                state.AppendChild(stateInfo);
                                xmlF.SetNodeValue("root", state);

                                System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                                System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                                output.AppendChild(regState);
                                System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                                output.AppendChild(holderNum);
                                System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                                output.AppendChild(name);
                                System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                                output.AppendChild(putTime);
                                System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                                output.AppendChild(hisNum);
                                System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                                output.AppendChild(platNum);
                                System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                                output.AppendChild(channelNum);
                                System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                                output.AppendChild(hisRegisterCode);
                                System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                                output.AppendChild(numSlip);
                                System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                                output.AppendChild(remainderMount);
                                System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                                output.AppendChild(oldHisNum);
                                System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                                output.AppendChild(oldPlatNum);
                                System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                                output.AppendChild(oldChannelNum);
                                System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                                output.AppendChild(recordState);
                                xmlF.SetNodeValue("root", output);
                                SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "取消挂号", "register");
                                return xmlF.GetXmlString();
                            }
                        }
                        else
                        {
                            // No active clinic_master row carries this trade number, so nothing is
                            // changed. The message includes rePlatNum so the caller can see which
                            // number was searched.
                            System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                            state.SetAttribute("success", "false");
                            System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                            System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "取消预约失败！预约号的编码【" + rePlatNum + "】" + "未找到记录【改号或已经退号，请联系平台或医院确认！】");
                            state.AppendChild(stateCode);
                            state.AppendChild(stateInfo);
                            xmlF.SetNodeValue("root", state);

                            System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                            System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                            output.AppendChild(regState);
                            System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                            output.AppendChild(holderNum);
                            System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                            output.AppendChild(name);
                            System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                            output.AppendChild(putTime);
                            System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                            output.AppendChild(hisNum);
                            System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                            output.AppendChild(platNum);
                            System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                            output.AppendChild(channelNum);
                            System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                            output.AppendChild(hisRegisterCode);
                            System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                            output.AppendChild(numSlip);
                            System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                            output.AppendChild(remainderMount);
                            System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                            output.AppendChild(oldHisNum);
                            System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                            output.AppendChild(oldPlatNum);
                            System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                            output.AppendChild(oldChannelNum);
                            System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                            output.AppendChild(recordState);
                            xmlF.SetNodeValue("root", output);
                            SystemModel.DisposeModel.AddLog.AddTxt("接口名称（取消）：Register入参：" + strXML + "出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                            return xmlF.GetXmlString();
                        }
                    }

                    // The booking path looks the patient up by id_no using holderNum. A match
                    // reuses its PATIENT_ID, and no match creates a new pat_master_index row
                    // first.
                    string strSQL = " select  *  from  pat_master_index  where id_no='" + EscapeSqlLiteral(sHolderNum) + "'";
                    DataTable dt = null;
                    dt = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSQL);
                    string webPatid = "";
                    if (dt == null || dt.Rows.Count <= 0)
                    {
                        //写入
                        string strOrderNum = @"SELECT  LPAD(TO_CHAR(sq_patid.nextval),8,'0') ORDERNUM FROM DUAL  ";
                        // The new id is the next sq_patid value left-padded with '0' to eight
                        // characters, with "Z" put in front. For example 1234 becomes "Z00001234".
                        // A value longer than eight digits is cut by LPAD.
                        DataTable dtTemp = null;
                        dtTemp = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strOrderNum);
                        List<string> listSql = new List<string>();
                        SystemModel.DisposeModel.ToOraclSql oraclSQL = new SystemModel.DisposeModel.ToOraclSql();
                        oraclSQL = new SystemModel.DisposeModel.ToOraclSql();
                        string newPatientId = "Z" + dtTemp.Rows[0]["ORDERNUM"].ToString();
                        oraclSQL.SetTableName("pat_master_index");
                        oraclSQL.SetInsert("patient_id", newPatientId, "0");
                        oraclSQL.SetInsert("name", username, "0");
                        oraclSQL.SetInsert("next_of_kin_phone", phons, "0");
                        oraclSQL.SetInsert("sex", sex, "0");
                        SystemModel.IdCard idCard = new IdCard();
                        // date_of_birth is derived from holderNum through the IdCard helper, not
                        // from any field of the request. A birthday string DateTime.Parse cannot
                        // read throws into the catch block.
                        IdCard.BirthdayAgeSex baSex = idCard.GetBirthdayAgeSex(sHolderNum);
                        // Date columns are passed as to_date expressions with a flag other than
                        // "0", while plain text values use "0". The same convention holds for
                        // every SetInsert call below.
                        oraclSQL.SetInsert("date_of_birth", "to_date('" + DateTime.Parse(baSex.Birthday).ToString("yyyy-MM-dd") + "','yyyy-mm-dd')", "2");
                        oraclSQL.SetInsert("id_no", sHolderNum, "0");
                        oraclSQL.SetInsert("operator", "YYAPP", "0");
                        oraclSQL.SetInsert("identity", "一般人员", "0");
                        oraclSQL.SetInsert("charge_type", "自费", "0");
                        oraclSQL.SetInsert("create_date", "to_date('" + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "','yyyy-mm-dd hh24:mi:ss')", "3");
                        listSql.Add(oraclSQL.GetInsert());
                        // The patient insert runs at once on its own, apart from the visit batch
                        // later, so a patient created here stays in the database even if a later
                        // check rejects the booking.
                        int result = SystemModel.DisposeModel.ToOracle.ExecuteSqlIn(listSql);

                        // Any non-negative return counts as success here, including zero, unlike
                        // the cancel path, which needs a value above zero.
                        if (result >= 0)
                        {
                            webPatid = newPatientId;
                        }
                        else
                        {
                            //错误信息
                            System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                            state.SetAttribute("success", "false");
                            System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                            System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "没有档案信息,家里档案时写入数据失败【" + sHolderNum + "】");
                            state.AppendChild(stateCode);
                            state.AppendChild(stateInfo);
                            xmlF.SetNodeValue("root", state);
                            System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                            System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                            output.AppendChild(regState);
                            System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                            output.AppendChild(holderNum);
                            System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                            output.AppendChild(name);
                            System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                            output.AppendChild(putTime);
                            System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                            output.AppendChild(hisNum);
                            System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                            output.AppendChild(platNum);
                            System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                            output.AppendChild(channelNum);
                            System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                            output.AppendChild(hisRegisterCode);
                            System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                            output.AppendChild(numSlip);
                            System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                            output.AppendChild(remainderMount);
                            System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                            output.AppendChild(oldHisNum);
                            System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                            output.AppendChild(oldPlatNum);
                            System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                            output.AppendChild(oldChannelNum);
                            System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                            output.AppendChild(recordState);
                            xmlF.SetNodeValue("root", output);
                            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register入参：" + strXML + "出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                            return xmlF.GetXmlString();
                        }

                    }
                    else
                    {
                        // An existing patient is reused as is. Name, sex and phone from the
                        // request do not update the stored record.
                        webPatid = dt.Rows[0]["PATIENT_ID"].ToString();
                    }

                    // Every clinic_master row this path writes records this fixed value as its
                    // operator.
                    string cName_Id = "yypt";

                    // The same date_label_time split as the cancel path, now feeding the schedule
                    // check, the department lookup and every column of the new visit.
                    string jzDate = DateTime.Parse(sOldHisRegisterCode.Split('_')[0].ToString() + " 00:00:01").ToString("yyyy/MM/dd");

                    string clinicLabel = sOldHisRegisterCode.Split('_')[1].ToString();
                    string timeDesc = sOldHisRegisterCode.Split('_')[2].ToString();
                    //读取挂号限号情况
                    string returnVisitNo = "";
                    // The schedule row for the date, label and time segment gives the limits and
                    // CURRENT_NO for the capacity check. Its absence leads to the failure response
                    // at the end of this block.
                    string sqlCount1 = "select * from clinic_for_regist  where clinic_date=to_date('" + jzDate + "','yyyy-mm-dd') and clinic_label='" + EscapeSqlLiteral(clinicLabel) + "' and time_desc='" + EscapeSqlLiteral(timeDesc) + "'";
                    DataTable dt_count1 = null;
                    dt_count1 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sqlCount1);
                    // The clinic label is joined through CLINIC_INDEX to DEPT_DICT to get
                    // CLINIC_TYPE, clinic_dept and doctor for the visit. Only the first row is
                    // used.
                    string sqlDType = @"  select * from  CLINIC_INDEX a left join DEPT_DICT b               
                    on(a.clinic_dept = b.dept_code)    where clinic_label = '" + EscapeSqlLiteral(sOldHisRegisterCode.Split('_')[1]) + @"'";
                    DataTable dt_DType = null;
                    dt_DType = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sqlDType);
                    if (dt_DType == null || dt_DType.Rows.Count <= 0)
                    {
                        System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                        state.SetAttribute("success", "false");
                        System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                        System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "未查找到有效科室");
                        state.AppendChild(stateCode);
                        state.AppendChild(stateInfo);
                        xmlF.SetNodeValue("root", state);
                        System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                        System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                        output.AppendChild(regState);
                        System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                        output.AppendChild(holderNum);
                        System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                        output.AppendChild(name);
                        System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                        output.AppendChild(putTime);
                        System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                        output.AppendChild(hisNum);
                        System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                        output.AppendChild(platNum);
                        System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                        output.AppendChild(channelNum);
                        System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                        output.AppendChild(hisRegisterCode);
                        System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                        output.AppendChild(numSlip);
                        System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                        output.AppendChild(remainderMount);
                        System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                        output.AppendChild(oldHisNum);
                        System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                        output.AppendChild(oldPlatNum);
                        System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                        output.AppendChild(oldChannelNum);
                        System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                        output.AppendChild(recordState);
                        xmlF.SetNodeValue("root", output);
                        SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                        return xmlF.GetXmlString();
                    }
                    // Prices for the clinic type come from CLINIC_TYPE_SETTING joined to
                    // PRICE_LIST, limited to settings with no stop_date. The charge item names
                    // pick the registration and consultation prices below.
                    string sqlFee = @"SELECT  B.PRICE,A.CHARGE_ITEM,A.CLINIC_TYPE FROM  CLINIC_TYPE_SETTING A LEFT JOIN PRICE_LIST B
                        ON(A.PRICE_ITEM = B.ITEM_CODE) WHERE CLINIC_TYPE = '" + EscapeSqlLiteral(dt_DType.Rows[0]["CLINIC_TYPE"].ToString()) + "' and stop_date is null";
                    DataTable dt_fee = null;
                    dt_fee = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sqlFee);
                    // Capacity, stop status and patient checks run only when a schedule row
                    // exists. Otherwise the else branch at the end answers that the booking
                    // failed.
                    if (dt_count1 != null && dt_count1.Rows.Count > 0)
                    {
                        //限号
                        int registration_limits = 0;
                        int appointment_limits = 0;
                        int registration_num = 0;
                        int appointment_num = 0;
                        int current_no = 0;
                        int.TryParse(dt_count1.Rows[0]["REGISTRATION_LIMITS"].ToString(), out registration_limits);
                        int.TryParse(dt_count1.Rows[0]["APPOINTMENT_LIMITS"].ToString(), out appointment_limits);
                        int.TryParse(dt_count1.Rows[0]["REGISTRATION_NUM"].ToString(), out registration_num);
                        int.TryParse(dt_count1.Rows[0]["APPOINTMENT_NUM"].ToString(), out appointment_num);
                        int.TryParse(dt_count1.Rows[0]["CURRENT_NO"].ToString(), out current_no);
                        // The early capacity check applies only when some limit is set. For
                        // example limits totalling 30 reject CURRENT_NO 31 (31 ≤ 31) but allow 30.
                        // With both limits zero nothing is rejected here.
                        if ((registration_limits + appointment_limits + 1) <= current_no && ((registration_limits + appointment_limits) > 0))
                        {
                            System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                            state.SetAttribute("success", "false");
                            System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                            System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "当前已经超过限号了，不允许继续挂号！");
                            state.AppendChild(stateCode);
                            state.AppendChild(stateInfo);
                            xmlF.SetNodeValue("root", state);
                            System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                            System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                            output.AppendChild(regState);
                            System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                            output.AppendChild(holderNum);
                            System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                            output.AppendChild(name);
                            System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                            output.AppendChild(putTime);
                            System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                            output.AppendChild(hisNum);
                            System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                            output.AppendChild(platNum);
                            System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                            output.AppendChild(channelNum);
                            System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                            output.AppendChild(hisRegisterCode);
                            System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                            output.AppendChild(numSlip);
                            System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                            output.AppendChild(remainderMount);
                            System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                            output.AppendChild(oldHisNum);
                            System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                            output.AppendChild(oldPlatNum);
                            System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                            output.AppendChild(oldChannelNum);
                            System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                            output.AppendChild(recordState);
                            xmlF.SetNodeValue("root", output);
                            string returnstr = xmlF.GetXmlString();
                            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                            return returnstr;
                        }
                        // The schedule row was selected by time_desc, so this matches only when
                        // the requested time segment is itself the stopped-session marker, and
                        // such a request is refused.
                        bool isStopped = dt_count1.Rows[0]["TIME_DESC"].ToString().Equals("停诊");
                        if (isStopped)
                        {
                            System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                            state.SetAttribute("success", "false");
                            System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                            System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "当前该号源已经停诊，不允许挂号！");
                            state.AppendChild(stateCode);
                            state.AppendChild(stateInfo);
                            xmlF.SetNodeValue("root", state);
                            System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                            System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                            output.AppendChild(regState);
                            System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                            output.AppendChild(holderNum);
                            System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                            output.AppendChild(name);
                            System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                            output.AppendChild(putTime);
                            System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                            output.AppendChild(hisNum);
                            System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                            output.AppendChild(platNum);
                            System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                            output.AppendChild(channelNum);
                            System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                            output.AppendChild(hisRegisterCode);
                            System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                            output.AppendChild(numSlip);
                            System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                            output.AppendChild(remainderMount);
                            System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                            output.AppendChild(oldHisNum);
                            System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                            output.AppendChild(oldPlatNum);
                            System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                            output.AppendChild(oldChannelNum);
                            System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                            output.AppendChild(recordState);
                            xmlF.SetNodeValue("root", output);
                            string returnstr = xmlF.GetXmlString();
                            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                            return returnstr;
                        }

                        // The patient is re-read by PATIENT_ID, covering both a freshly created
                        // and an existing patient, because name, sex, birth date and charge type
                        // for the visit come from this row.
                        string strSQL1 = "select  * from pat_master_index  where patient_id='" + EscapeSqlLiteral(webPatid) + "'";
                        DataTable dt1 = null;
                        dt1 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSQL1);

                        // A patient whose charge_type contains the given region text is refused
                        // before the not-found check. That is why this condition tests dt1 itself
                        // for null and empty.
                        if (dt1 != null && dt1.Rows.Count > 0 && dt1.Rows[0]["charge_type"].ToString().IndexOf("北京") >= 0)
                        {
                            System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                            state.SetAttribute("success", "false");
                            System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                            System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "该患者类型不在自助预约行列，不允许预约【" + dt1.Rows[0]["charge_type"].ToString() + "】！");
                            state.AppendChild(stateCode);
                            state.AppendChild(stateInfo);
                            xmlF.SetNodeValue("root", state);
                            System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                            System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                            output.AppendChild(regState);
                            System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                            output.AppendChild(holderNum);
                            System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                            output.AppendChild(name);
                            System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                            output.AppendChild(putTime);
                            System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                            output.AppendChild(hisNum);
                            System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                            output.AppendChild(platNum);
                            System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                            output.AppendChild(channelNum);
                            System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                            output.AppendChild(hisRegisterCode);
                            System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                            output.AppendChild(numSlip);
                            System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                            output.AppendChild(remainderMount);
                            System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                            output.AppendChild(oldHisNum);
                            System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                            output.AppendChild(oldPlatNum);
                            System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                            output.AppendChild(oldChannelNum);
                            System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                            output.AppendChild(recordState);
                            xmlF.SetNodeValue("root", output);
                            string returnstr = xmlF.GetXmlString();
                            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                            return returnstr;
                        }
                        // Reached when the PATIENT_ID lookup returns nothing, for example when the
                        // record is missing under the id just chosen.
                        if (dt1 == null || dt1.Rows.Count <= 0)
                        {
                            System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                            state.SetAttribute("success", "false");
                            System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                            System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "没有查询到患者信息，不允许挂号！");
                            state.AppendChild(stateCode);
                            state.AppendChild(stateInfo);
                            xmlF.SetNodeValue("root", state);
                            System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                            System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                            output.AppendChild(regState);
                            System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                            output.AppendChild(holderNum);
                            System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                            output.AppendChild(name);
                            System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                            output.AppendChild(putTime);
                            System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                            output.AppendChild(hisNum);
                            System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                            output.AppendChild(platNum);
                            System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                            output.AppendChild(channelNum);
                            System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                            output.AppendChild(hisRegisterCode);
                            System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                            output.AppendChild(numSlip);
                            System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                            output.AppendChild(remainderMount);
                            System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                            output.AppendChild(oldHisNum);
                            System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                            output.AppendChild(oldPlatNum);
                            System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                            output.AppendChild(oldChannelNum);
                            System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                            output.AppendChild(recordState);
                            xmlF.SetNodeValue("root", output);
                            string returnstr = xmlF.GetXmlString();
                            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                            return returnstr;
                        }

                        //开始写入消息
                        SystemModel.DisposeModel.ToOraclSql oraclSQL1 = new SystemModel.DisposeModel.ToOraclSql();
                        // The visit row is only assembled here. Nothing is written until the batch
                        // executes at the end, so each early return below leaves clinic_master
                        // untouched.
                        oraclSQL1.SetTableName("clinic_master");
                        oraclSQL1.SetInsert("visit_date", "to_date('" + jzDate + "','YYYY/MM/DD')", "2");

                        // visit_no comes from the outpadm.visit_no sequence. The same value goes
                        // into VISIT_NO, into CLINIC_NO and into the TB_RegistrationResolve row,
                        // and later selects the new row again.
                        string strSQL2 = @"select outpadm.visit_no.nextval  visit_no1 from dual";
                        DataTable dt_visit_no = null;
                        dt_visit_no = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(strSQL2);

                        returnVisitNo = dt_visit_no.Rows[0]["visit_no1"].ToString();

                        oraclSQL1.SetInsert("visit_no", returnVisitNo, "2");
                        oraclSQL1.SetInsert("clinic_label", clinicLabel, "0");

                        oraclSQL1.SetInsert("visit_time_desc", timeDesc, "0");

                        // serial_no takes the schedule's CURRENT_NO as read before this booking's
                        // increment is applied.
                        oraclSQL1.SetInsert("serial_no", dt_count1.Rows[0]["current_no"].ToString(), "0");
                        oraclSQL1.SetInsert("patient_id", webPatid, "0");
                        oraclSQL1.SetInsert("name", dt1.Rows[0]["name"].ToString(), "0");
                        oraclSQL1.SetInsert("name_phonetic", "", "0");
                        oraclSQL1.SetInsert("sex", dt1.Rows[0]["sex"].ToString(), "0");

                        // Age is computed by GetAge from the stored birth date. A missing or
                        // unparseable date falls back to age 0 instead of failing the booking.
                        int age = 0;
                        try
                        {
                            age = GetAge(DateTime.Parse(dt1.Rows[0]["date_of_birth"].ToString()));
                        }
                        catch (Exception)
                        {
                            age = 0;
                        }
                        oraclSQL1.SetInsert("age", age.ToString(), "0");
                        oraclSQL1.SetInsert("identity", "一般人员", "0");

                        oraclSQL1.SetInsert("charge_type", dt1.Rows[0]["charge_type"].ToString(), "0");
                        oraclSQL1.SetInsert("insurance_no", "", "0");
                        oraclSQL1.SetInsert("clinic_type", dt_DType.Rows[0]["CLINIC_TYPE"].ToString(), "0");
                        oraclSQL1.SetInsert("first_visit_indicator", "1", "0");
                        oraclSQL1.SetInsert("visit_dept", dt_DType.Rows[0]["clinic_dept"].ToString(), "0");
                        oraclSQL1.SetInsert("doctor", dt_DType.Rows[0]["doctor"].ToString(), "0");
                        oraclSQL1.SetInsert("registering_date", "to_date('" + GetNowDate("yyyy/MM/dd HH:mm:ss") + "','yyyy/mm/dd hh24:mi:ss')", "2");

                        // The registration-fee and consultation-fee rows each set their own column
                        // and add their price to dfee. A missing item stores "0.00" and adds
                        // nothing.
                        DataRow[] dRow = dt_fee.Select(" charge_item='挂号费' ");
                        decimal dfee = 0, fee = 0;
                        if ((dRow != null) && (dRow.Length > 0))
                        {
                            oraclSQL1.SetInsert("regist_fee", dRow[0]["price"].ToString(), "0");
                            try
                            {
                                // If the price text does not parse, the raw text is still stored
                                // in regist_fee, but zero is added to the running total.
                                dfee += decimal.Parse(dRow[0]["price"].ToString());
                                fee = dfee;
                                string str = dRow[0]["price"].ToString();
                            }
                            catch (Exception)
                            {
                                dfee += (decimal.Zero);
                                fee = dfee;
                            }
                        }
                        else
                        {
                            oraclSQL1.SetInsert("regist_fee", "0.00", "0");
                        }
                        DataRow[] dRow1 = dt_fee.Select(" charge_item='诊疗费' ");
                        if ((dRow1 != null) && (dRow1.Length > 0))
                        {
                            oraclSQL1.SetInsert("clinic_fee", dRow1[0]["price"].ToString(), "0");
                            try
                            {
                                dfee += decimal.Parse(dRow1[0]["price"].ToString());
                                fee = dfee;
                                string str = dRow1[0]["price"].ToString();
                            }
                            catch (Exception)
                            {
                                dfee += (decimal.Zero);
                                fee = dfee;
                            }
                        }
                        else
                        {
                            oraclSQL1.SetInsert("clinic_fee", "0.00", "0");
                        }

                        oraclSQL1.SetInsert("registration_status", "0", "0");
                        oraclSQL1.SetInsert("other_fee", "0.00", "0");

                        // clinic_charge is the sum of the two parsed prices. For example a
                        // registration price of 5 and a consultation price of 10 give 15, and a
                        // missing item counts as 0.
                        oraclSQL1.SetInsert("clinic_charge", fee.ToString(), "0");

                        // CLINIC_NO is the visit date as yyyyMMdd followed by visit_no left-padded
                        // with '0' to four digits. For example visit_no 57 gives the date followed
                        // by "0057". Longer numbers are kept whole.
                        string clinicNo = DateTime.Parse(jzDate).ToString("yyyyMMdd") + dt_visit_no.Rows[0]["visit_no1"].ToString().PadLeft(4, '0');

                        oraclSQL1.SetInsert("CLINIC_NO", clinicNo, "0");
                        oraclSQL1.SetInsert("operator", cName_Id, "0");
                        oraclSQL1.SetInsert("mode_code", "y", "0");
                        oraclSQL1.SetInsert("card_no", "", "0");
                        oraclSQL1.SetInsert("card_name", "", "0");
                        oraclSQL1.SetInsert("mr_provided_indicator", "0", "0");
                        oraclSQL1.SetInsert("patient_source", "无", "0");
                        oraclSQL1.SetInsert("media_source", "无", "0");

                        oraclSQL1.SetInsert("clinic_self", "1", "0");
                        oraclSQL1.SetInsert("PAY_WAY", "现金", "0");

                        // trade_no stores rePlatNum, which is the key the cancel path later uses
                        // to find this visit.
                        oraclSQL1.SetInsert("trade_no", rePlatNum, "0");
                        oraclSQL1.SetInsert("fund_fee", "0.00", "0");
                        oraclSQL1.SetInsert("cash_fee", "0.00", "0");
                        oraclSQL1.SetInsert("self_fee", "0.00", "0");
                        oraclSQL1.SetInsert("insur_flag", "0", "0");
                        // The next actual serial is the highest serial_no_actual for the same
                        // date, label and time segment plus one. When no row exists, MAX returns
                        // null and the column reads as an empty string.
                        string sql_orderyyNum = @"select max(serial_no_actual)+1 aa from clinic_master  where visit_date=to_date('" + jzDate + @"','yyyy/mm/dd')
                    and clinic_label = '" + EscapeSqlLiteral(clinicLabel) + "' and visit_time_desc = '" + EscapeSqlLiteral(timeDesc) + "'";

                        DataTable dt_orderyyNum = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sql_orderyyNum);
                        // serial_no_actual is assigned only when the visit date is today, compared
                        // as yyyy-MM-dd strings. Bookings for any other day store an empty value.
                        bool isToday = (DateTime.Parse(jzDate).ToString("yyyy-MM-dd").Equals(DateTime.Now.ToString("yyyy-MM-dd")));
                        if (isToday)
                        {
                            bool hasMaxSerial = (dt_orderyyNum != null && dt_orderyyNum.Rows.Count > 0);
                            if (hasMaxSerial)
                            {
                                // An empty aa means no earlier visit in this session, so numbering
                                // starts at "1". Otherwise aa itself, already incremented in SQL,
                                // is used.
                                bool isFirst = dt_orderyyNum.Rows[0]["aa"].ToString().Equals("");
                                if (isFirst)
                                {
                                    oraclSQL1.SetInsert("serial_no_actual", "1", "1");
                                }
                                else
                                {
                                    oraclSQL1.SetInsert("serial_no_actual", dt_orderyyNum.Rows[0]["aa"].ToString(), "1");
                                }
                            }
                            else
                            {
                                oraclSQL1.SetInsert("serial_no_actual", "1", "1");
                            }
                        }
                        else
                        {
                            //挂其他时间的
                            oraclSQL1.SetInsert("serial_no_actual", "", "1");
                        }

                        // The clinic_master insert is queued first, so it runs ahead of the
                        // schedule update and the TB_RegistrationResolve insert added later to the
                        // same list.
                        List<string> listSql = new List<string>();
                        listSql.Add(oraclSQL1.GetInsert());

                        // The same insert is written again into clinic_master_ly. String.Replace
                        // changes every occurrence of "clinic_master" in the statement text, table
                        // name included.
                        listSql.Add(oraclSQL1.GetInsert().Replace("clinic_master", "clinic_master_ly"));

                        // The schedule is read a second time to compute the remainder reported to
                        // the caller and to decide whether the slot increment may be queued.
                        string sqlCount2 = @"select *
                                  from clinic_for_regist
                                 where clinic_date = to_date('" + jzDate + @"', 'yyyy/mm/dd')
                                   and clinic_label = '" + EscapeSqlLiteral(clinicLabel) + @"'
                                   and time_desc = '" + EscapeSqlLiteral(timeDesc) + @"'";
                        DataTable dt_count2 = null;
                        dt_count2 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sqlCount2);
                        if (dt_count2 != null && dt_count2.Rows.Count > 0)
                        {
                            string allLimit = "999";
                            string reRemainderMount = "0";
                            //当天具体时间的挂号限数
                            //无限制，根据预约数目
                            int registrationLimits = 0;
                            int appointmentLimits = 0;
                            int registrationNum = 0;
                            int appointmentNum = 0;
                            int currentNo = 0;
                            int.TryParse(dt_count2.Rows[0]["REGISTRATION_LIMITS"].ToString(), out registrationLimits);
                            int.TryParse(dt_count2.Rows[0]["APPOINTMENT_LIMITS"].ToString(), out appointmentLimits);
                            int.TryParse(dt_count2.Rows[0]["REGISTRATION_NUM"].ToString(), out registrationNum);
                            int.TryParse(dt_count2.Rows[0]["APPOINTMENT_NUM"].ToString(), out appointmentNum);
                            int.TryParse(dt_count2.Rows[0]["CURRENT_NO"].ToString(), out currentNo);

                            // Same remainder rule as the cancel path. For example limits totalling
                            // 30 with CURRENT_NO 12 give 19, and with no limits CURRENT_NO 5 gives
                            // 96. Negative values are clamped to "0" just below.
                            if ((registrationLimits + appointmentLimits) > 0)
                            {
                                reRemainderMount = (registrationLimits + appointmentLimits + 1 - currentNo).ToString();
                            }
                            else
                            {
                                reRemainderMount = (101 - currentNo).ToString();
                            }


                            if (decimal.Parse(reRemainderMount) < 0)
                            {
                                reRemainderMount = "0";
                            }
                            reOneCur = reRemainderMount;

                            // Only a positive remainder queues the update that adds one to
                            // APPOINTMENT_NUM and CURRENT_NO. A zero remainder refuses the
                            // booking, including the unlimited case once CURRENT_NO reaches 101.
                            if (decimal.Parse(reRemainderMount) > 0)
                            {
                                listSql.Add(@"update clinic_for_regist set APPOINTMENT_NUM=APPOINTMENT_NUM+1,CURRENT_NO=CURRENT_NO+1
                                            where  clinic_date = to_date('" + jzDate + @"', 'YYYY-MM-DD')
                                                   AND CLINIC_LABEL = '" + EscapeSqlLiteral(clinicLabel) + @"' AND TIME_DESC = '" + EscapeSqlLiteral(timeDesc) + @"'");
                            }
                            else
                            {
                                // Refused before the batch runs, so none of the queued statements
                                // are executed. Only a patient record created earlier in this call
                                // remains.
                                System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                                state.SetAttribute("success", "false");
                                System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                                System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "超出该排班预约数目，不允许挂号！");
                                state.AppendChild(stateCode);
                                state.AppendChild(stateInfo);
                                xmlF.SetNodeValue("root", state);
                                System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                                System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                                output.AppendChild(regState);
                                System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                                output.AppendChild(holderNum);
                                System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                                output.AppendChild(name);
                                System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                                output.AppendChild(putTime);
                                System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                                output.AppendChild(hisNum);
                                System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                                output.AppendChild(platNum);
                                System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                                output.AppendChild(channelNum);
                                System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                                output.AppendChild(hisRegisterCode);
                                System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                                output.AppendChild(numSlip);
                                System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                                output.AppendChild(remainderMount);
                                System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                                output.AppendChild(oldHisNum);
                                System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                                output.AppendChild(oldPlatNum);
                                System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                                output.AppendChild(oldChannelNum);
                                System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                                output.AppendChild(recordState);
                                xmlF.SetNodeValue("root", output);
                                SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                                return xmlF.GetXmlString();
                            }
                        }
                        else
                        {
                            // The second schedule read found no row, so the queued visit
                            // statements are discarded and the caller is told no schedule exists.
                            System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                            state.SetAttribute("success", "false");
                            System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                            System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "未找到排班信息不允许预约！");
                            state.AppendChild(stateCode);
                            state.AppendChild(stateInfo);
                            xmlF.SetNodeValue("root", state);
                            System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                            System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                            output.AppendChild(regState);
                            System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                            output.AppendChild(holderNum);
                            System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                            output.AppendChild(name);
                            System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                            output.AppendChild(putTime);
                            System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                            output.AppendChild(hisNum);
                            System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                            output.AppendChild(platNum);
                            System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                            output.AppendChild(channelNum);
                            System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                            output.AppendChild(hisRegisterCode);
                            System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                            output.AppendChild(numSlip);
                            System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                            output.AppendChild(remainderMount);
                            System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                            output.AppendChild(oldHisNum);
                            System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                            output.AppendChild(oldPlatNum);
                            System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                            output.AppendChild(oldChannelNum);
                            System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                            output.AppendChild(recordState);
                            xmlF.SetNodeValue("root", output);
                            SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                            return xmlF.GetXmlString();
                        }

                        //clinic_registresolve解析挂号场次
                        SystemModel.DisposeModel.ToOraclSql oraclSQL_ClinicReg = new SystemModel.DisposeModel.ToOraclSql();
                        // One TB_RegistrationResolve row is queued per booking, holding the visit
                        // date, a clock range for the time segment and the visit number.
                        oraclSQL_ClinicReg.SetTableName("TB_RegistrationResolve");
                        oraclSQL_ClinicReg.SetInsert("VISIT_DATE", "to_date('" + jzDate + "','YYYY/MM/DD')", "2");
                        // Each known time segment maps to a fixed clock range, and "" or "空" map
                        // to an empty text. Any other segment leaves VISIT_TEXT out of the insert
                        // entirely.
                        switch (timeDesc)
                        {
                            case "":
                            case "空":
                                oraclSQL_ClinicReg.SetInsert("VISIT_TEXT", "", "0");
                                break;
                            case "昼夜":
                                oraclSQL_ClinicReg.SetInsert("VISIT_TEXT", "7:00-24:00", "0");
                                break;
                            case "上午":
                                oraclSQL_ClinicReg.SetInsert("VISIT_TEXT", "7:00-12:00", "0");
                                break;
                            case "白天":
                                oraclSQL_ClinicReg.SetInsert("VISIT_TEXT", "7:00-17:00", "0");
                                break;
                            case "下午":
                                oraclSQL_ClinicReg.SetInsert("VISIT_TEXT", "14:00-17:00", "0");
                                break;
                            case "停诊":
                                oraclSQL_ClinicReg.SetInsert("VISIT_TEXT", "0:00-0:00", "0");
                                break;
                        }
                        // VISIT_NO is read from the same sequence result used for clinic_master,
                        // which ties the two rows together.
                        oraclSQL_ClinicReg.SetInsert("VISIT_NO", dt_visit_no.Rows[0]["visit_no1"].ToString(), "1");
                        listSql.Add(oraclSQL_ClinicReg.GetInsert());

                        // All queued statements go to the database in one ExecuteSqlIn call on a
                        // connection opened just before and closed right after.
                        SystemModel.DisposeModel.ToOracleObj obj = new SystemModel.DisposeModel.ToOracleObj();
                        obj.InitDB();
                        int resultInsert = obj.ExecuteSqlIn(listSql);
                        obj.CloseDB();
                        // Any non-negative return is taken as success, the same rule used for the
                        // patient insert.
                        bool succeeded = (resultInsert >= 0);
                        if (succeeded)
                        {
                            // The new visit is read back by patient, date, label, time segment and
                            // visit_no so that the response carries the stored NAME, CLINIC_NO and
                            // SERIAL_NO.
                            string sqlCount_names1 = "select  * from  clinic_master  where patient_id='" + EscapeSqlLiteral(webPatid) + "' and visit_date=to_date('" + jzDate + "','yyyy-mm-dd') and clinic_label='" + EscapeSqlLiteral(clinicLabel) + "' and visit_time_desc='" + EscapeSqlLiteral(timeDesc) + "'  and visit_no='" + EscapeSqlLiteral(returnVisitNo) + "'";
                            DataTable dtName1 = SystemModel.DisposeModel.ToOracle.ExecuteSqlToDT(sqlCount_names1);
                            System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                            state.SetAttribute("success", "true");
                            System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "0");
                            state.AppendChild(stateCode);
                            // regState "1" never gets here, because every cancel branch returns
                            // earlier. "0" gets the booking wording, and any other value gets the
                            // alternative wording.
                            if (webReturn.Equals("0"))
                            {
                                System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "预约成功！");
                                state.AppendChild(stateInfo);
                            }
                            else
                            {
                                System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "取消预约挂号成功！");
                                state.AppendChild(stateInfo);
                            }
                            xmlF.SetNodeValue("root", state);

                            System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                            System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                            output.AppendChild(regState);
                            System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", sHolderNum);
                            output.AppendChild(holderNum);
                            // name comes from the clinic_master row just read back, which copied
                            // it from pat_master_index, not from the request.
                            System.Xml.XmlElement name = xmlF.CreateNode("name", dtName1.Rows[0]["NAME"].ToString());
                            output.AppendChild(name);
                            System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            output.AppendChild(putTime);

                            System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", dtName1.Rows[0]["CLINIC_NO"].ToString());
                            output.AppendChild(hisNum);
                            System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", rePlatNum);
                            output.AppendChild(platNum);
                            System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", reChannelNum);
                            output.AppendChild(channelNum);
                            if (webReturn.Equals("0"))
                            {
                                System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", dtName1.Rows[0]["CLINIC_NO"].ToString());
                                output.AppendChild(hisRegisterCode);
                                System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", dtName1.Rows[0]["SERIAL_NO"].ToString());
                                output.AppendChild(numSlip);
                                // reOneCur was computed before this booking's increment, so one is
                                // taken off. For example a remainder of 19 is reported as 18.
                                System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", (decimal.Parse(reOneCur) - decimal.One).ToString());
                                output.AppendChild(remainderMount);
                            }
                            else
                            {
                                System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                                output.AppendChild(hisRegisterCode);
                                System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                                output.AppendChild(numSlip);
                                System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                                output.AppendChild(remainderMount);
                            }

                            // For regState "0" the old fields stay empty and recordState is "22".
                            // Any other value echoes the new visit's CLINIC_NO and numbers as old
                            // values and uses "20".
                            if (webReturn.Equals("0"))
                            {
                                System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                                output.AppendChild(oldHisNum);
                                System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                                output.AppendChild(oldPlatNum);
                                System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                                output.AppendChild(oldChannelNum);
                                System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "22");
                                output.AppendChild(recordState);
                            }
                            else
                            {
                                System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", dtName1.Rows[0]["CLINIC_NO"].ToString());
                                output.AppendChild(oldHisNum);
                                System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", rePlatNum);
                                output.AppendChild(oldPlatNum);
                                System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", reChannelNum);
                                output.AppendChild(oldChannelNum);
                                System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "20");
                                output.AppendChild(recordState);
                            }
                            xmlF.SetNodeValue("root", output);
                        }
                        else
                        {
                            //错误信息
                            System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                            // The batch returned a negative result. Unlike the other failures,
                            // this one does not return here but falls through to the shared log
                            // and return at the end.
                            state.SetAttribute("success", "false");
                            System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                            System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "数据库执行写入失败");
                            state.AppendChild(stateCode);
                            state.AppendChild(stateInfo);
                            xmlF.SetNodeValue("root", state);
                            System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                            System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                            output.AppendChild(regState);
                            System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                            output.AppendChild(holderNum);
                            System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                            output.AppendChild(name);
                            System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                            output.AppendChild(putTime);
                            System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                            output.AppendChild(hisNum);
                            System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                            output.AppendChild(platNum);
                            System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                            output.AppendChild(channelNum);
                            System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                            output.AppendChild(hisRegisterCode);
                            System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                            output.AppendChild(numSlip);
                            System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                            output.AppendChild(remainderMount);
                            System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                            output.AppendChild(oldHisNum);
                            System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                            output.AppendChild(oldPlatNum);
                            System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                            output.AppendChild(oldChannelNum);
                            System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                            output.AppendChild(recordState);
                            xmlF.SetNodeValue("root", output);
                        }

                    }
                    else
                    {
                        //错误信息
                        System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                        // No schedule row on the first read. This failure also falls through to
                        // the shared log and return at the end of the method.
                        state.SetAttribute("success", "false");
                        System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                        System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "预约挂号失败！");
                        state.AppendChild(stateCode);
                        state.AppendChild(stateInfo);
                        xmlF.SetNodeValue("root", state);
                        System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                        System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                        output.AppendChild(regState);
                        System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                        output.AppendChild(holderNum);
                        System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                        output.AppendChild(name);
                        System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                        output.AppendChild(putTime);
                        System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                        output.AppendChild(hisNum);
                        System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                        output.AppendChild(platNum);
                        System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                        output.AppendChild(channelNum);
                        System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                        output.AppendChild(hisRegisterCode);
                        System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                        output.AppendChild(numSlip);
                        System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                        output.AppendChild(remainderMount);
                        System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                        output.AppendChild(oldHisNum);
                        System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                        output.AppendChild(oldPlatNum);
                        System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                        output.AppendChild(oldChannelNum);
                        System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                        output.AppendChild(recordState);
                        xmlF.SetNodeValue("root", output);
                    }
                }
                catch (Exception e1)
                {
                    // Any exception in the try block, such as a parse error, a short CFRL_OLD_DESC
                    // or an empty lookup result, ends here. The full exception text goes into
                    // stateInfo, and regState keeps whatever webReturn held when the exception was
                    // thrown.
                    System.Xml.XmlElement state = xmlF.CreateNode("state", null);
                    state.SetAttribute("success", "false");
                    System.Xml.XmlElement stateCode = xmlF.CreateNode("stateCode", "-1");
                    System.Xml.XmlElement stateInfo = xmlF.CreateNode("stateInfo", "系统异常" + e1.ToString());
                    state.AppendChild(stateCode);
                    state.AppendChild(stateInfo);
                    xmlF.SetNodeValue("root", state);
                    System.Xml.XmlElement output = xmlF.CreateNode("output", null);
                    System.Xml.XmlElement regState = xmlF.CreateNode("regState", webReturn);
                    output.AppendChild(regState);
                    System.Xml.XmlElement holderNum = xmlF.CreateNode("holderNum", "");
                    output.AppendChild(holderNum);
                    System.Xml.XmlElement name = xmlF.CreateNode("name", "");
                    output.AppendChild(name);
                    System.Xml.XmlElement putTime = xmlF.CreateNode("putTime", "");
                    output.AppendChild(putTime);
                    System.Xml.XmlElement hisNum = xmlF.CreateNode("hisNum", "");
                    output.AppendChild(hisNum);
                    System.Xml.XmlElement platNum = xmlF.CreateNode("platNum", "");
                    output.AppendChild(platNum);
                    System.Xml.XmlElement channelNum = xmlF.CreateNode("channelNum", "");
                    output.AppendChild(channelNum);
                    System.Xml.XmlElement hisRegisterCode = xmlF.CreateNode("hisRegisterCode", "");
                    output.AppendChild(hisRegisterCode);
                    System.Xml.XmlElement numSlip = xmlF.CreateNode("numSlip", "");
                    output.AppendChild(numSlip);
                    System.Xml.XmlElement remainderMount = xmlF.CreateNode("remainderMount", "");
                    output.AppendChild(remainderMount);
                    System.Xml.XmlElement oldHisNum = xmlF.CreateNode("oldHisNum", "");
                    output.AppendChild(oldHisNum);
                    System.Xml.XmlElement oldPlatNum = xmlF.CreateNode("oldPlatNum", "");
                    output.AppendChild(oldPlatNum);
                    System.Xml.XmlElement oldChannelNum = xmlF.CreateNode("oldChannelNum", "");
                    output.AppendChild(oldChannelNum);
                    System.Xml.XmlElement recordState = xmlF.CreateNode("recordState", "");
                    output.AppendChild(recordState);
                    xmlF.SetNodeValue("root", output);
                }
                // The booking success, the batch-failure, the no-schedule and the exception paths
                // all end here, logging input and output together before returning the response
                // text.
                string returnstr1 = xmlF.GetXmlString();
                SystemModel.DisposeModel.AddLog.AddTxt("接口名称：Register入参：" + strXML + "出参：" + xmlF.GetXmlString(), "接口出入参", "register");
                return returnstr1;
            }
        }
    }
}
