/*
 * Registers a patient who has no card. It parses the request XML and looks up pat_master_index by
 * ID card number. It then either reports the existing record, or inserts a new one whose patient
 * ID comes from a sequence. Both paths then total the patient's unused prepayment receipts into a
 * Balance element. Every outcome, including an exception, appends its result elements under the
 * response node of one XML document. That document is logged together with the request and
 * returned as a string.
 */
using SystemModel.DisposeModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Xml;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        /// <summary>
        /// 无卡建立档案信息
        /// </summary>
        /// <param name="strXML">待解析的XML字符串</param>
        /// <returns>解析后的结果XML字符串</returns>
        [WebMethod(Description = "无卡建立档案信息")]
        public string CreateCardInfoWithNoCard(string strXML)
        {
            // Created outside the try block so that the catch block can still append error
            // elements to the same document.
            ToXML response = new ToXML();
            response.CreatXml();
            string resultXML;
            try
            {
                ToXML request = new ToXML();
                request.CreatXml(strXML);

                // Each field is read from a fixed Request path. These values feed the lookup and
                // the insert, and some are echoed back in the response.
                string TransCode = request.GetFirstValue("Request/TransCode");
                string PatientName = request.GetFirstValue("Request/PatientName");
                string PatientSexID = request.GetFirstValue("Request/PatientSexID");
                string Birthday = request.GetFirstValue("Request/Birthday");
                string PatientAge = request.GetFirstValue("Request/PatientAge");
                string IDCardNO = request.GetFirstValue("Request/IDCardNO");
                string Address = request.GetFirstValue("Request/Address");
                string Mobile = request.GetFirstValue("Request/Mobile");
                string Password = request.GetFirstValue("Request/Password");
                string UserID = request.GetFirstValue("Request/UserID");
                string Amount = request.GetFirstValue("Request/Amount");
                string IsFormal = request.GetFirstValue("Request/IsFormal");
                string PersonType = request.GetFirstValue("Request/PersonType");
                string TranSerialNO  = request.GetFirstValue("Request/TranSerialNO ");



                // Patients are matched by ID card number alone. A null number becomes empty text,
                // and each single quote is doubled so the SQL literal stays closed, e.g. O'Brien
                // becomes O''Brien.
                string str_Sql = "select * from  pat_master_index where  id_no = '"+ (IDCardNO ?? "").Replace("'", "''") + "'";
                DataTable dt = ToOracle.ExecuteSqlToDT(str_Sql);
                // A hit means the patient already exists. Only the first returned row supplies
                // CardNO and PatientID, and this path writes nothing to the database.
                if (dt!=null&&dt.Rows.Count>0) {
                    //病人存在

                    XmlElement RES1 = response.CreateNode("ResultCode", "0");
                    response.SetNodeValue("response", RES1);
                    XmlElement INF2 = response.CreateNode("ErrorMsg", "原有数据");
                    response.SetNodeValue("response", INF2);
                    XmlElement MSG3 = response.CreateNode("CardTypeID", "2");
                    response.SetNodeValue("response", MSG3);
                    // The ID card number from the stored record is returned as the card number.
                    XmlElement SYC4 = response.CreateNode("CardNO", dt.Rows[0]["id_no"].ToString());
                    response.SetNodeValue("response", SYC4);
                    XmlElement SYC5 = response.CreateNode("PatientID", dt.Rows[0]["patient_id"].ToString());
                    response.SetNodeValue("response", SYC5);
                    // Echoes the caller's transaction serial number unchanged, so the reply can be
                    // matched to its request.
                    XmlElement SYC6 = response.CreateNode("TranSerialNO", TranSerialNO);    //银行流水号
                    response.SetNodeValue("response", SYC6);
                    XmlElement SYC7 = response.CreateNode("TranTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    response.SetNodeValue("response", SYC7);

                    // Sums prepayment receipts that are unused (used_flag 0) and not tied to a
                    // visit (VISIT_ID 0). The CASE turns the null sum over zero matching rows into
                    // 0, so the aggregate still yields one row when there are no receipts.
                    string str_Sql1 = "select  (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt  where  patient_id='" + dt.Rows[0]["PATIENT_ID"].ToString() + "' and used_flag='0'  and VISIT_ID='0'";

                    DataTable dt1 = ToOracle.ExecuteSqlToDT(str_Sql1);

                    bool result = dt1 != null && dt1.Rows.Count > 0;
                    if (result)
                    {

                        // Empty amount text is reported as 0.00. Any other text is sent exactly as
                        // returned, e.g. unused receipts of 100 and 50 give a Balance of 150.
                        if (dt1.Rows[0]["amount"].ToString() != null && dt1.Rows[0]["amount"].ToString().Equals(""))
                        {
                            XmlElement INF = response.CreateNode("Balance", "0.00");
                            response.SetNodeValue("response", INF);
                        }
                        else
                        {
                            XmlElement INF = response.CreateNode("Balance", dt1.Rows[0]["amount"].ToString());
                            response.SetNodeValue("response", INF);

                        }

                    }
                    else {
                        // Falls back to 0.00 when the query gave no table or no rows, so the
                        // Balance element is still present.
                        XmlElement INF = response.CreateNode("Balance", "0.00");
                        response.SetNodeValue("response", INF);

                    }
                }
                else
                {


                    // Draws the next value of sq_patid and left-pads it with zeros to eight
                    // characters, e.g. 1234 becomes 00001234. With the Z prefix added below, this
                    // gives patient ID Z00001234.
                    string strsql1 = "SELECT  LPAD(TO_CHAR(sq_patid.nextval),8,'0') ORDERNUM FROM DUAL  ";
                    DataTable dt1 = ToOracle.ExecuteSqlToDT(strsql1);

                    List<string> strsqllist = new List<string>();
                    ToOraclSql tosql = new ToOraclSql();
                    tosql = new ToOraclSql();
                    //病人不存在
                    string strPatientID = "Z" + dt1.Rows[0]["ORDERNUM"].ToString();
                    // Builds a single INSERT into pat_master_index. New records get fixed identity
                    // and charge type values, and the operator is taken from UserID.
                    tosql.SetTableName("pat_master_index");
                    tosql.SetInsert("patient_id", strPatientID, "0");
                    tosql.SetInsert("name", PatientName, "0");
                    tosql.SetInsert("next_of_kin_phone", Mobile, "0");
                    tosql.SetInsert("sex", PatientSexID, "0");
                    // The birthday is embedded in an Oracle to_date expression with a yyyy-mm-dd
                    // mask, so input like 1990-05-01 is expected. Quotes are doubled as in the
                    // lookup.
                    tosql.SetInsert("date_of_birth", "to_date('" + (Birthday ?? "").Replace("'", "''") +"','yyyy-mm-dd')", "2");
                    tosql.SetInsert("id_no", IDCardNO, "0");

                    tosql.SetInsert("operator", UserID, "0");
                    tosql.SetInsert("identity", "一般人员", "0");
                    tosql.SetInsert("charge_type", "自费", "0");
                    // The creation time is formatted with slashes and 24-hour hours, and the hh24
                    // mask parses it back, so 19:05:00 stays an evening time.
                    tosql.SetInsert("create_date", "to_date('" + System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "','yyyy-mm-dd hh24:mi:ss')", "3");
                    strsqllist.Add(tosql.GetInsert());

                    // A result of zero or more is treated as success, and a negative value takes
                    // the failure branch.
                    int intResult = ToOracle.ExecuteSqlIn(strsqllist);
                    if (intResult >= 0)
                    {

                        // Re-reads the row by its new patient ID so that CardNO and PatientID in
                        // the response come from the stored record.
                        dt = ToOracle.ExecuteSqlToDT("select * from  pat_master_index where  patient_id = '" + strPatientID + "'");
                        
                        XmlElement RES1 = response.CreateNode("ResultCode", "0");
                        response.SetNodeValue("response", RES1);
                        XmlElement INF2 = response.CreateNode("ErrorMsg", "新建档案");
                        response.SetNodeValue("response", INF2);
                        XmlElement MSG3 = response.CreateNode("CardTypeID", "2");
                        response.SetNodeValue("response", MSG3);
                        XmlElement SYC4 = response.CreateNode("CardNO", dt.Rows[0]["id_no"].ToString());
                        response.SetNodeValue("response", SYC4);
                        XmlElement SYC5 = response.CreateNode("PatientID", dt.Rows[0]["patient_id"].ToString());
                        response.SetNodeValue("response", SYC5);
                        XmlElement SYC6 = response.CreateNode("TranSerialNO", TranSerialNO);    //银行流水号
                        response.SetNodeValue("response", SYC6);
                        XmlElement SYC7 = response.CreateNode("TranTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        response.SetNodeValue("response", SYC7);


                        // Repeats the existing-patient balance lookup, so a newly created record
                        // answers with the same Balance element.
                        string str_Sql1 = "select  (case when sum(amount) is null then 0 else  sum(amount) end)   amount  from  prepayment_rcpt  where  patient_id='" + dt.Rows[0]["PATIENT_ID"].ToString() + "' and used_flag='0'  and VISIT_ID='0'";
                        DataTable dt2 = ToOracle.ExecuteSqlToDT(str_Sql1);
                        bool result = dt2 != null && dt2.Rows.Count > 0;
                        if (result)
                        {
                            if (dt2.Rows[0]["amount"].ToString() != null && dt2.Rows[0]["amount"].ToString().Equals(""))
                            {
                                XmlElement INF = response.CreateNode("Balance", "0.00");
                                response.SetNodeValue("response", INF);
                            }
                            else
                            {
                                XmlElement INF = response.CreateNode("Balance", dt2.Rows[0]["amount"].ToString());
                                response.SetNodeValue("response", INF);

                            }

                        }
                        else
                        {
                            XmlElement INF = response.CreateNode("Balance", "0.00");
                            response.SetNodeValue("response", INF);

                        }
                    }
                    else
                    {
                        // On a failed insert, ResultCode is -1 and every other field, Balance
                        // included, is filled with 0. The caller therefore still receives the
                        // element names used on success.
                        XmlElement RES1 = response.CreateNode("ResultCode", "-1");
                        response.SetNodeValue("response", RES1);
                        XmlElement INF2 = response.CreateNode("ErrorMsg", "写入数据库失败！");
                        response.SetNodeValue("response", INF2);
                        XmlElement MSG3 = response.CreateNode("CardTypeID", "0");
                        response.SetNodeValue("response", MSG3);
                        XmlElement SYC4 = response.CreateNode("CardNO", "0");
                        response.SetNodeValue("response", SYC4);
                        XmlElement SYC5 = response.CreateNode("PatientID", "0");
                        response.SetNodeValue("response", SYC5);
                        XmlElement SYC6 = response.CreateNode("TranSerialNO", "0");   
                        response.SetNodeValue("response", SYC6);
                        XmlElement SYC7 = response.CreateNode("TranTime", "0");    
                        response.SetNodeValue("response", SYC7);
                        XmlElement INF = response.CreateNode("Balance", "0");
                        response.SetNodeValue("response", INF);
                    }

                }
            }
            catch (Exception e)
            {

                // Any exception yields ResultCode -1 and the full exception text in ErrorMsg. The
                // remaining fields are set to 0 in the same order as on the success paths.
                XmlElement RES1 = response.CreateNode("ResultCode", "-1");
                response.SetNodeValue("response", RES1);
                XmlElement INF2 = response.CreateNode("ErrorMsg", "系统错误！"+e.ToString());
                response.SetNodeValue("response", INF2);
                XmlElement MSG3 = response.CreateNode("CardTypeID", "0");
                response.SetNodeValue("response", MSG3);
                XmlElement SYC4 = response.CreateNode("CardNO", "0");
                response.SetNodeValue("response", SYC4);
                XmlElement SYC5 = response.CreateNode("PatientID", "0");
                response.SetNodeValue("response", SYC5);
                XmlElement SYC6 = response.CreateNode("TranSerialNO", "0");    
                response.SetNodeValue("response", SYC6);
                XmlElement SYC7 = response.CreateNode("TranTime", "0");
                response.SetNodeValue("response", SYC7);
                XmlElement INF = response.CreateNode("Balance", "0");
                response.SetNodeValue("response", INF);
            }
            // Logs the raw request and the final response together in one entry before the
            // response text is returned.
            AddLog.AddTxt("接口名称：CreateCardInfoWithNoCard入参：" + strXML + "出参：" + response.GetXmlString(), "接口出入参", "Log");
            resultXML = response.GetXmlString();
            return resultXML;

        }

     

    }
}
