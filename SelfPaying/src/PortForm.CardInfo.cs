/*
 * Exposes three XML-in, XML-out web methods for a self-service payment front end: reading the
 * database clock, looking up a patient's card record with balance and age, and answering a card
 * password check. Each method parses the request string with one ToXML instance and builds the
 * reply in a second one. It appends child elements to the reply's response node in a fixed order,
 * with a leading ResultCode of 0 or -1 and an ErrorMsg. Every path, including exceptions, ends by
 * writing the request and reply to the text log and returning the reply string.
 */
using SystemModel.DisposeModel;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using System.Xml;
using DataModel.EnumModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {

        /// <summary>
        /// Returns the Oracle server time as HISDateTime. If the time query yields nothing, it
        /// falls back to the web server's own clock and sets ResultCode -1, so callers always get a
        /// time value.
        /// </summary>
        [WebMethod(Description = "住院账单查询")]
        public string QueryHISTime(string strXML)
        {
            XmlElement XmlEle = null;
            // The reply document is created outside the try block so the catch handler can still
            // add error elements to it and the log line after the region can serialize it.
            ToXML toxmlTempRes = new ToXML();
            toxmlTempRes.CreatXml();
            #region 操作
            try
            {
                ToXML toxmlReq = new ToXML();
                //载入报文
                toxmlReq.CreatXml(strXML);
                //获取基本参数
                string TransCode = toxmlReq.GetFirstValue("Request/TransCode");            //交易码
                string UserID = toxmlReq.GetFirstValue("Request/UserID");               //请求系统ID
                string sql = "select  sysdate as systemdate from dual";
                // ExecuteSqlToDT may hand back null, which the check below treats the same as an
                // empty table.
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                if ((null != dt) && (dt.Rows.Count > 0))
                {
                    XmlEle = toxmlTempRes.CreateNode("ResultCode", "0");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("ErrorMsg", "成功获取系统时间！");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    // The database value is turned into a string, parsed back with the current
                    // culture, and reformatted as yyyy-MM-dd HH:mm:ss, so the output format does
                    // not depend on how the column stringifies.
                    XmlEle = toxmlTempRes.CreateNode("HISDateTime",DateTime.Parse(dt.Rows[0]["systemdate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                }
                else
                {
                    XmlEle = toxmlTempRes.CreateNode("ResultCode", "-1");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("ErrorMsg", "查询数据库系统时间失败！当前时间为发布的系统时间");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    // Fallback time comes from the web server clock, not the database, which the
                    // -1 code and message signal to the caller.
                    XmlEle = toxmlTempRes.CreateNode("HISDateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as malformed request XML or a database error, still produces
                // a complete reply with a local-clock time and the full exception text in
                // ErrorMsg.
                XmlEle = toxmlTempRes.CreateNode("ResultCode", "-1");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("ErrorMsg", "系统异常：" + ex.ToString());
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("HISDateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                toxmlTempRes.SetNodeValue("response", XmlEle);
            }
            #endregion

            // Logs the request as received together with the serialized reply under the
            // interface-parameters log category.
            AddLog.AddTxt("接口名称：QueryHISTime入参：" + strXML + "出参：" + toxmlTempRes.GetXmlString(), "接口出入参", "Log");
            return toxmlTempRes.GetXmlString();
        }


        /// <summary>
        /// Looks up a card holder by phone number plus ID number, restricted to account_status '0',
        /// and reports the first match. An unused-prepayment sum is added as Balance, and the card
        /// number is placed in BankCardNO or CardNO depending on the requested DocumentType.
        /// </summary>
        [WebMethod(Description = "获取患者档案信息")]
        public string QueryCardInfo(string strXML)
        {
            XmlElement XmlEle = null;
            ToXML toxmlTempRes = new ToXML();
            toxmlTempRes.CreatXml();
            #region 操作
            try
            {
                ToXML toxmlReq = new ToXML();
                //载入报文
                toxmlReq.CreatXml(strXML);
                //获取基本参数
                string TransCode = toxmlReq.GetFirstValue("Request/TransCode");            //交易码
                string PhoneNO = toxmlReq.GetFirstValue("Request/PhoneNO");              //手机号
                string IDCardNO = toxmlReq.GetFirstValue("Request/IDCardNO");             //身份证号
                string DocumentType = toxmlReq.GetFirstValue("Request/DocumentType");       //证件类型
                // int.Parse throws when DocumentType is absent or not numeric, which sends the
                // request to the catch block and an error reply.
                string cardType = Enum.GetName(typeof(clsEnum.CardTypeID), int.Parse(DocumentType));                                           //卡类型
                string password = toxmlReq.GetFirstValue("Request/Password");            //密码
                string UserID = toxmlReq.GetFirstValue("Request/UserID");               //请求系统ID



                // Joins each patient card row to its medical card row by card_no and computes a
                // whole-year age from DATE_OF_BIRTH to today's date with the time stripped. For
                // example, 359 months between the two dates gives 359/12 = 29.91, truncated to 29.
                // Single quotes in the phone and ID values are doubled so they stay inside the SQL
                // string literals, for example O'Neil becomes O''Neil, and a null value becomes an
                // empty literal.
                string sql = "select pat_card_memo.*,medical_card_memo.*,Trunc(MONTHS_BETWEEN(                           \r\n                        to_date(to_char(sysdate, 'yyyy-MM-dd'),'yyyy-MM-dd'),                            \r\n                        DATE_OF_BIRTH)/12) date_of_birth_age                                  \r\n                        from pat_card_memo                               \r\n                        left join medical_card_memo                                   \r\n                        on (pat_card_memo.card_no = medical_card_memo.card_no)                              \r\n                        where pat_card_memo.PHONE_NUMBER = '" + (PhoneNO ?? "").Replace("'", "''") + "'                             and pat_card_memo.ID_NO = '" + (IDCardNO ?? "").Replace("'", "''") + "'                               and account_status = '0'";
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);

                if ((null != dt) && (dt.Rows.Count > 0))
                {
                    // Runs exactly once, so only the first matching row is reported even when
                    // several cards match. The surrounding Rows.Count check guarantees row 0
                    // exists.
                    for (int i = 0; i < 1; i++)
                    {
                        System.Data.DataRow dr = dt.Rows[i];
                        XmlEle = toxmlTempRes.CreateNode("ResultCode", "0");
                        toxmlTempRes.SetNodeValue("response", XmlEle);
                        XmlEle = toxmlTempRes.CreateNode("ErrorMsg", "当前返回第一条患者档案信息！");
                        toxmlTempRes.SetNodeValue("response", XmlEle);
                        XmlEle = toxmlTempRes.CreateNode("PatientID", dr["PATIENT_ID"].ToString());
                        toxmlTempRes.SetNodeValue("response", XmlEle);
                        XmlEle = toxmlTempRes.CreateNode("PatientName", dr["NAME"].ToString());
                        toxmlTempRes.SetNodeValue("response", XmlEle);
                        XmlEle = toxmlTempRes.CreateNode("PatientSexID", dr["SEX"].ToString());
                        toxmlTempRes.SetNodeValue("response", XmlEle);
                        XmlEle = toxmlTempRes.CreateNode("IDCardNO", dr["ID_NO"].ToString());
                        toxmlTempRes.SetNodeValue("response", XmlEle);
                        // Sums the amounts of this card's prepayment receipts with used_flag '0'.
                        // An aggregate without GROUP BY returns one row, and the CASE turns a sum
                        // over no rows into 0 instead of NULL.
                        string sqlBalance = "select  (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt  where card_no='" + dr["card_no"].ToString().Replace("'", "''") + "' and patient_id='" + dr["PATIENT_ID"].ToString().Replace("'", "''") + "' and used_flag='0'";
                        DataTable dtBalance = ToOracle.ExecuteSqlToDT(sqlBalance);
                        // The branches below write "0.00" when the table is missing, empty or
                        // holds an empty amount string. Otherwise they copy the database's own
                        // number text unformatted, so a zero sum from the CASE appears as "0", not
                        // "0.00".
                        if (null != dtBalance && dtBalance.Rows.Count>0)
                        {
                            if (null != dtBalance.Rows[0]["amount"].ToString() && dtBalance.Rows[0]["amount"].ToString().Equals(""))
                            {
                                XmlEle = toxmlTempRes.CreateNode("Balance", "0.00");
                                toxmlTempRes.SetNodeValue("response", XmlEle);
                            }
                            else
                            {
                                XmlEle = toxmlTempRes.CreateNode("Balance", dtBalance.Rows[0]["amount"].ToString());
                                toxmlTempRes.SetNodeValue("response", XmlEle);
                            }
                          
                        }
                        else
                        {
                            XmlEle = toxmlTempRes.CreateNode("Balance", "0.00");
                            toxmlTempRes.SetNodeValue("response", XmlEle);
                        }
                       
                        XmlEle = toxmlTempRes.CreateNode("Birthday", dr["DATE_OF_BIRTH"].ToString());
                        toxmlTempRes.SetNodeValue("response", XmlEle);
                        XmlEle = toxmlTempRes.CreateNode("PatientAge", dr["date_of_birth_age"].ToString());
                        toxmlTempRes.SetNodeValue("response", XmlEle);
                        // Account status '0' maps to the integer value of the CardStatus member
                        // named 可用, and any other value maps to the member named 不可用.
                        if (dr["ACCOUNT_STATUS"].ToString().Equals("0"))
                        {
                            // Enum.Parse resolves the member by name and throws if the enum has no
                            // such member, which would route the request to the catch block.
                            XmlEle = toxmlTempRes.CreateNode("CardStatus", ((int)Enum.Parse(typeof(clsEnum.CardStatus), "可用")).ToString());
                            toxmlTempRes.SetNodeValue("response", XmlEle);
                        }
                        else
                        {
                            XmlEle = toxmlTempRes.CreateNode("CardStatus", ((int)Enum.Parse(typeof(clsEnum.CardStatus), "不可用")).ToString());
                            toxmlTempRes.SetNodeValue("response", XmlEle);
                        }
                        XmlEle = toxmlTempRes.CreateNode("Mobile", dr["PHONE_NUMBER"].ToString());
                        toxmlTempRes.SetNodeValue("response", XmlEle);
                        // The requested DocumentType string is compared with the integer value of
                        // the 银行卡 member as text, so "03" would not match 3. The card number goes
                        // to exactly one of BankCardNO or CardNO, and both stay empty when
                        // DocumentType names neither card type.
                        if (DocumentType.Equals(((int)Enum.Parse(typeof(clsEnum.CardTypeID), "银行卡")).ToString()))
                        {
                            XmlEle = toxmlTempRes.CreateNode("BankCardNO", dr["card_no"].ToString());
                            toxmlTempRes.SetNodeValue("response", XmlEle);
                        }
                        else
                        {
                            XmlEle = toxmlTempRes.CreateNode("BankCardNO", "");
                            toxmlTempRes.SetNodeValue("response", XmlEle);
                        }
                        if (DocumentType.Equals(((int)Enum.Parse(typeof(clsEnum.CardTypeID), "门诊卡")).ToString()))
                        {
                            XmlEle = toxmlTempRes.CreateNode("CardNO", dr["card_no"].ToString());
                            toxmlTempRes.SetNodeValue("response", XmlEle);
                        }
                        else
                        {
                            XmlEle = toxmlTempRes.CreateNode("CardNO", "");
                            toxmlTempRes.SetNodeValue("response", XmlEle);
                        }
                        // FeeType is written only on the success path.
                        XmlEle = toxmlTempRes.CreateNode("FeeType", dr["CHARGE_TYPE"].ToString());
                        toxmlTempRes.SetNodeValue("response", XmlEle);

                    }


                }
                else
                {
                    // When no row matches, the reply still carries the same elements as a success
                    // reply except FeeType, all empty, so callers can read a fixed set of fields.
                    XmlEle = toxmlTempRes.CreateNode("ResultCode", "-1");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("ErrorMsg", "未查找到患者信息！");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("PatientID", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("PatientName", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("PatientSexID", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("IDCardNO", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("Balance", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("Birthday", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("PatientAge", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("CardStatus", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("Mobile", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("BankCardNO", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("CardNO", "");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                }
            }
            catch (Exception ex)
            {
                // Exception replies mirror the not-found layout, with ResultCode -1, the exception
                // text, and empty patient fields.
                XmlEle = toxmlTempRes.CreateNode("ResultCode", "-1");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("ErrorMsg", "系统异常：" + ex.ToString());
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("PatientID", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("PatientName", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("PatientSexID", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("IDCardNO", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("Balance", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("Birthday", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("PatientAge", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("CardStatus", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("Mobile", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("BankCardNO", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("CardNO", "");
                toxmlTempRes.SetNodeValue("response", XmlEle);
            }
            #endregion

            // Before logging, the regex replaces the text of each Password element that contains
            // no '<', so <Password>1234</Password> is logged as <Password>***</Password>. A null
            // request logs as empty.
            AddLog.AddTxt("接口名称：QueryCardInfo入参：" + Regex.Replace(strXML ?? "", "<Password>[^<]*</Password>", "<Password>***</Password>") + "出参：" + toxmlTempRes.GetXmlString(), "接口出入参", "Log");
            return toxmlTempRes.GetXmlString();
        }


        /// <summary>
        /// Answers a card password check without consulting the card number or password. A row from
        /// the database clock query yields ResultCode 0 with a no-password-mechanism message, and
        /// no row yields -1.
        /// </summary>
        [WebMethod(Description = "校验患者账户密码")]
        public string CheckCardPassword(string strXML)
        {
            XmlElement XmlEle = null;
            ToXML toxmlTempRes = new ToXML();
            toxmlTempRes.CreatXml();
            #region 操作
            try
            {
                ToXML toxmlReq = new ToXML();
                //载入报文
                toxmlReq.CreatXml(strXML);
                //获取基本参数
                string TransCode = toxmlReq.GetFirstValue("Request/TransCode");            //交易码
                string CardTypeID = toxmlReq.GetFirstValue("Request/CardTypeID");
                string CardNO = toxmlReq.GetFirstValue("Request/CardNO");
                string Password = toxmlReq.GetFirstValue("Request/Password");
                string UserID = toxmlReq.GetFirstValue("Request/UserID");               //请求系统ID
                // The sysdate query only serves to confirm the database answers; its value is read
                // into dr but not written to the reply.
                string sql = "select  sysdate as systemdate from dual";
                DataTable dt = ToOracle.ExecuteSqlToDT(sql);
                if ((null != dt) && (dt.Rows.Count > 0))
                {
                    DataRow dr = dt.Rows[0];
                    XmlEle = toxmlTempRes.CreateNode("ResultCode", "0");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("ErrorMsg", "当前HIS中无密码机制，无需验证！");
                    toxmlTempRes.SetNodeValue("response", XmlEle);

                }
                else
                {

                    // Reached only when the clock query returns null or no rows, though the
                    // message reports a password and card mismatch.
                    XmlEle = toxmlTempRes.CreateNode("ResultCode", "-1");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                    XmlEle = toxmlTempRes.CreateNode("ErrorMsg", "患者账户密码与卡号不一致！");
                    toxmlTempRes.SetNodeValue("response", XmlEle);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, for example from unparsable request XML or the database call,
                // produce ResultCode -1 with the full exception text.
                XmlEle = toxmlTempRes.CreateNode("ResultCode", "-1");
                toxmlTempRes.SetNodeValue("response", XmlEle);
                XmlEle = toxmlTempRes.CreateNode("ErrorMsg", "系统异常：" + ex.ToString());
                toxmlTempRes.SetNodeValue("response", XmlEle);
            }
            #endregion

            // Password contents are masked the same way as in QueryCardInfo before the request and
            // reply are logged.
            AddLog.AddTxt("接口名称：CheckCardPassword入参：" + Regex.Replace(strXML ?? "", "<Password>[^<]*</Password>", "<Password>***</Password>") + "出参：" + toxmlTempRes.GetXmlString(), "接口出入参", "Log");
            return toxmlTempRes.GetXmlString();
        }
    }
}
