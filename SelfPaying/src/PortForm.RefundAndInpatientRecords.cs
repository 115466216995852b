using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using System.Web.Script.Services;
using System.Web.Services;
using System.ComponentModel;
using System.Xml;
using System.Data;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : WebService
    {

        /// <summary>
        /// 汇总数据表中指定列的金额
        /// </summary>
        /// <param name="dt">数据</param>
        /// <param name="strFlag">列名</param>
        /// <returns></returns>
        private string GetJSJE(DataTable dt, string strFlag)
        {
            decimal sum = 0;
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Each cell is parsed on its own, and the empty catch skips any cell that
                    // fails: an empty cell (DBNull prints as ""), non-numeric text, or a strFlag
                    // column the table lacks. So cells "10.5", "" and "2" sum to 12.5, and a null
                    // or empty table returns "0".
                    try
                    {
                        sum = sum + decimal.Parse(dt.Rows[i][strFlag].ToString());
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            // The decimal keeps the scale of its inputs, so 1.50 plus 2 is returned as "3.50", not
            // "3.5".
            return sum.ToString();
        }

        /// <summary>
        /// 按出生日期计算周岁（今年生日未到则减一）
        /// </summary>
        private static int GetAge(DateTime birth)
        {
            // The year difference is reduced by one when the birthday, moved into the current
            // year, still lies ahead. For example, with a birthday on the 15th of June and today
            // the 1st of March, 24 years apart by year number, the moved birthday is after today,
            // so the result is 23.
            return DateTime.Today.Year - birth.Year - (birth.Date.AddYears(DateTime.Today.Year - birth.Year) > DateTime.Today ? 1 : 0);
        }

        [WebMethod(Description = "在线退费")]
        public string BillAccountMzBack(string strXML)
        {
            try
            {
                strXML = AESHelper.AesJieMi(strXML,strKey);
                return AESHelper.AesJiaMi(strRetXml,strKey);
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try, for example by AesJieMi on malformed input,
                // is turned into a returncode 0 reply that carries ex.Message. The reply has the
                // same shape as the error replies of the query methods.
                ToXML TR = new ToXML();
                TR.CreatXml();
                XmlElement retresult = TR.CreateNode("returnresult",null);

                XmlElement returncode = TR.CreateNode("returncode", "0");
                retresult.AppendChild(returncode);

                XmlElement errormsg = TR.CreateNode("errormsg", ex.Message);
                retresult.AppendChild(errormsg);

                TR.SetNodeValue("response", retresult);
                strRetXml = TR.GetXmlString();
                return AESHelper.AesJiaMi(strRetXml, strKey);
            }
        }

        /// <summary>
        /// Lists a patient's admissions in a date window. For each visit it makes separate lookups
        /// for the department, the diagnosis and the deposit, so one request costs one query plus
        /// three per visit.
        /// </summary>
        [WebMethod(Description = "出入院记录")]
        public string QueryInOutPatientRecord(string strXML)
        {
            string strReturn;
            try
            {
                strXML = AESHelper.AesJieMi(strXML, strKey);
                ToXML TXO = new ToXML();
                TXO.CreatXml(strXML);
               
                string drequestid = TXO.GetFirstValue("request/invoker/requestid");
                string dpassword = TXO.GetFirstValue("request/invoker/password");
                // Unlike the other queries, this one reads patientid as a plain patient id, not
                // the combined zyid.
                string ZY_ID = TXO.GetFirstValue("request/requestdata/patientid");

                string begin_date =TXO.GetFirstValue("request/requestdata/begin_date");
                string end_date = TXO.GetFirstValue("request/requestdata/end_date");

                // The dates arrive as day strings matching the yyyy-mm-dd to_date mask, and these
                // suffixes stretch them to cover whole days. The comparisons below are strict, so
                // an admission stamped exactly 00:00:00 on begin_date or 23:59:59 on end_date is
                // not returned.
                begin_date = begin_date + " 00:00:00";
                end_date=end_date+" 23:59:59";

                // The SQL text is assembled before the credential check but is only run in the
                // else branch. All three request values go through EscapeSqlLiteral before they
                // are embedded.
                string strSqlVisit = "select  * from  pat_visit   where  patient_id='" + EscapeSqlLiteral(ZY_ID) + "'   and  ADMISSION_DATE_TIME>to_date('" + EscapeSqlLiteral(begin_date) + "','yyyy-mm-dd hh24:mi:ss') \r\n                                        and ADMISSION_DATE_TIME< to_date('" + EscapeSqlLiteral(end_date) + "', 'yyyy-mm-dd hh24:mi:ss')";
                
                DataTable dtVisitOut = null;

                // A mismatch on either the request id or the password gives a returncode 0 reply,
                // and no query is run.
                if (!drequestid.Equals(strID) || !dpassword.Equals(strPassWord))
                {
                    ToXML TO = new ToXML();
                    TO.CreatXml();

                    XmlElement returnresult = TO.CreateNode("returnresult",null);
                    XmlElement returncode = TO.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);

                    XmlElement errormsg = TO.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    TO.SetNodeValue("response", returnresult);
                    strRetXml = TO.GetXmlString();
                    strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                }
                else
                {
                    // The success header is built before the query runs. If no visits match, this
                    // document is dropped and the separate TO1 reply below is returned instead.
                    ToXML TO = new ToXML(); 
                    TO.CreatXml();

                    XmlElement returnresult = TO.CreateNode("returnresult",null);
                    XmlElement returncode = TO.CreateNode("returncode", "1");
                    returnresult.AppendChild(returncode);

                    XmlElement errormsg = TO.CreateNode("errormsg", "成功");
                    returnresult.AppendChild(errormsg);

                    TO.SetNodeValue("response", returnresult);
                    XmlElement data = TO.CreateNode("data",null);

                    dtVisitOut = ToOracle.ExecuteSqlToDT(strSqlVisit);

                    if (dtVisitOut != null && dtVisitOut.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtVisitOut.Rows.Count; i++)
                        {
                            XmlElement data_row = TO.CreateNode("data_row",null);

                            XmlElement zyid = TO.CreateNode("zyid", dtVisitOut.Rows[i]["PATIENT_ID"].ToString());
                            data_row.AppendChild(zyid);
                            // zyh joins PATIENT_ID and VISIT_ID with an underscore; patient P001
                            // on visit 3 gives "P001_3". The other three queries take this form as
                            // zyid and split it on '_'.
                            XmlElement zyh = TO.CreateNode("zyh", dtVisitOut.Rows[i]["PATIENT_ID"].ToString() + "_" + dtVisitOut.Rows[i]["VISIT_ID"].ToString());
                            data_row.AppendChild(zyh);

                            XmlElement zycs = TO.CreateNode("zycs", dtVisitOut.Rows[i]["VISIT_ID"].ToString());
                            data_row.AppendChild(zycs);


                            // The department is looked up by DEPT_ADMISSION_TO and only its first
                            // row is used. When no row is found, empty ryksbm and ryks elements
                            // are written, so every data_row carries the same set of child
                            // elements.
                            string strSqlDept = "select  * from  DEPT_DICT  where  dept_code='" + dtVisitOut.Rows[i]["DEPT_ADMISSION_TO"].ToString() + "'";
                            DataTable dtDept = ToOracle.ExecuteSqlToDT(strSqlDept);

                            if (dtDept != null && dtDept.Rows.Count > 0)
                            {
                                XmlElement ryksbm = TO.CreateNode("ryksbm", dtDept.Rows[0]["DEPT_CODE"].ToString());
                                data_row.AppendChild(ryksbm);

                                XmlElement ryks = TO.CreateNode("ryks", dtDept.Rows[0]["DEPT_NAME"].ToString());
                                data_row.AppendChild(ryks);
                            }
                            else
                            {
                                XmlElement ryksbm = TO.CreateNode("ryksbm", "");
                                data_row.AppendChild(ryksbm);

                                XmlElement ryks = TO.CreateNode("ryks", "");
                                data_row.AppendChild(ryks);
                            }

                            // A date that fails to parse gives an empty rysj element instead of
                            // aborting the whole reply.
                            try
                            {

                                XmlElement rysj = TO.CreateNode("rysj", DateTime.Parse(dtVisitOut.Rows[i]["ADMISSION_DATE_TIME"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                                data_row.AppendChild(rysj);
                            }
                            catch (Exception)
                            {
                                XmlElement rysj = TO.CreateNode("rysj","");
                                data_row.AppendChild(rysj); 
                            }

                            // For a patient not yet discharged, DISCHARGE_DATE_TIME is DBNull and
                            // prints as "". DateTime.Parse("") throws, so this catch writes an
                            // empty cysj.
                            try
                            {
                                XmlElement cysj = TO.CreateNode("cysj", DateTime.Parse(dtVisitOut.Rows[i]["DISCHARGE_DATE_TIME"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                                data_row.AppendChild(cysj);
                            }
                            catch (Exception)
                            {
                                XmlElement cysj = TO.CreateNode("cysj","");
                                data_row.AppendChild(cysj);
                            }






                            // Only diagnosis types '1' and '2' are read, and the first returned
                            // row becomes zzd. The query has no ORDER BY, so when several rows
                            // match, the database decides which one comes first.
                            string strsqlDizyzd = "select  * from   DIAGNOSIS  where  patient_id='" + dtVisitOut.Rows[i]["PATIENT_ID"].ToString() + "'  and  visit_id='" + dtVisitOut.Rows[i]["VISIT_ID"].ToString() + "' and (diagnosis_type='2' OR diagnosis_type='1')";
                            DataTable dtzd = ToOracle.ExecuteSqlToDT(strsqlDizyzd);
                            if (dtzd != null && dtzd.Rows.Count > 0)
                            {
                                XmlElement zzd = TO.CreateNode("zzd", dtzd.Rows[0]["DIAGNOSIS_DESC"].ToString());
                                data_row.AppendChild(zzd);
                            }
                            else
                            {
                                XmlElement zzd = TO.CreateNode("zzd","");
                                data_row.AppendChild(zzd);
                            }


                            // A database null arrives as DBNull, whose ToString is empty, so the
                            // Length test sends a visit without a discharge time to 住院中 (in
                            // hospital). Any non-empty value gives 已出院 (discharged).
                            if (dtVisitOut.Rows[i]["DISCHARGE_DATE_TIME"] != null && dtVisitOut.Rows[i]["DISCHARGE_DATE_TIME"].ToString().Length > 0)
                            {
                                XmlElement zyzt = TO.CreateNode("zyzt", "已出院");
                                data_row.AppendChild(zyzt);
                            }
                            else
                            {
                                XmlElement zyzt = TO.CreateNode("zyzt", "住院中");
                                data_row.AppendChild(zyzt);
                            }
                            // bjyb is "0" only when CHARGE_TYPE equals "北京社保" exactly, with no
                            // trimming. Every other value, including an empty one, gives "1".
                            if (dtVisitOut.Rows[i]["CHARGE_TYPE"] != null && dtVisitOut.Rows[i]["CHARGE_TYPE"].ToString().Equals("北京社保"))
                            {
                                XmlElement bjyb = TO.CreateNode("bjyb", "0");
                                data_row.AppendChild(bjyb);
                            }
                            else
                            {
                                XmlElement bjyb = TO.CreateNode("bjyb", "1");
                                data_row.AppendChild(bjyb);
                            }

                            // Deposit and total charges come from the first pats_in_hospital row
                            // for this patient and visit.
                            string strsqlDeposit = "  select  * from  pats_in_hospital  where  patient_id='" + dtVisitOut.Rows[i]["PATIENT_ID"].ToString() + "' and  visit_id='" + dtVisitOut.Rows[i]["VISIT_ID"].ToString() + "'";
                            DataTable dtDeposit = ToOracle.ExecuteSqlToDT(strsqlDeposit);
                            if (dtDeposit != null && dtDeposit.Rows.Count > 0)
                            {
                                XmlElement deposit = TO.CreateNode("deposit", dtDeposit.Rows[0]["prepayments"].ToString());
                                data_row.AppendChild(deposit);

                                XmlElement zfy = TO.CreateNode("zfy", dtDeposit.Rows[0]["total_charges"].ToString());
                                data_row.AppendChild(zfy);

                                // balance is prepayments minus total_charges, clamped at zero. For
                                // 5000 and 3200.5 it is 1799.5; for 1000 and 1500 it is 0. A value
                                // that fails to parse also gives 0 instead of an error.
                                double dExistingMon = 0;
                                try
                                {
                                    dExistingMon = double.Parse(dtDeposit.Rows[0]["prepayments"].ToString()) - double.Parse(dtDeposit.Rows[0]["total_charges"].ToString());
                                    if (dExistingMon <= 0)
                                    {
                                        dExistingMon = 0;
                                    }
                                }
                                catch (Exception)
                                {
                                    dExistingMon = 0;
                                }

                                // The balance always has four decimals, so 1799.5 is written as
                                // "1799.5000" and zero as "0.0000".
                                XmlElement balance = TO.CreateNode("balance", dExistingMon.ToString("0.0000"));
                                data_row.AppendChild(balance);
                            }
                            else
                            {
                                // Without a pats_in_hospital row, the three money elements are
                                // written empty, not as zero.
                                XmlElement deposit = TO.CreateNode("deposit", "");
                                data_row.AppendChild(deposit);

                                XmlElement zfy = TO.CreateNode("zfy", "");
                                data_row.AppendChild(zfy);

                                XmlElement balance = TO.CreateNode("balance", "");
                                data_row.AppendChild(balance);
                            }
                            
                               
                            data.AppendChild(data_row);

                        }
                        // The data block is passed to SetNodeValue under response after the
                        // returnresult header that was added at the top of this branch.
                        TO.SetNodeValue("response", data);
                        strRetXml = TO.GetXmlString();
                        strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                    }
                    else
                    {
                        // No visits in the window gives a new returncode 0 document whose message
                        // says the patient has no inpatient record.
                        ToXML TO1 = new ToXML();
                        TO1.CreatXml();

                        XmlElement returnresult1 = TO1.CreateNode("returnresult",null);
                        XmlElement returncode1 = TO1.CreateNode("returncode", "0");
                        returnresult1.AppendChild(returncode1);

                        XmlElement errormsg1 = TO1.CreateNode("errormsg", "没有改患者的住院记录！");
                        returnresult1.AppendChild(errormsg1);

                        TO1.SetNodeValue("response", returnresult1);
                        strRetXml = TO1.GetXmlString();
                        strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                    }


                }
            }
            catch (Exception ex)
            {
                // Any exception in parsing, the credential check, the queries or the XML building
                // ends here as a returncode 0 reply carrying the exception text.
                ToXML TO2 = new ToXML();
                TO2.CreatXml();

                XmlElement returnresult2 = TO2.CreateNode("returnresult",null);
                XmlElement returncode2 = TO2.CreateNode("returncode", "0");
                returnresult2.AppendChild(returncode2);

                XmlElement errormsg2 = TO2.CreateNode("errormsg", ex.Message);
                returnresult2.AppendChild(errormsg2);

                TO2.SetNodeValue("response", returnresult2);
                strRetXml = TO2.GetXmlString();

                strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
            }


            return strReturn;
        }

        /// <summary>
        /// Lists the deposit payments for one visit, identified by zyid.
        /// </summary>
        [WebMethod(Description = "押金记录查询")]
        public string QueryDepositRecord(string strXML)
        {
            string strReturn;
            try
            {
                strXML = AESHelper.AesJieMi(strXML, strKey);
                ToXML TXO = new ToXML();
                TXO.CreatXml(strXML);

                string drequestid = TXO.GetFirstValue("request/invoker/requestid");
                string dpassword = TXO.GetFirstValue("request/invoker/password");
                // zyid is expected in the "patientid_visitid" form that QueryInOutPatientRecord
                // returns as zyh.
                string ZY_ID = TXO.GetFirstValue("request/requestdata/zyid");

                if (!drequestid.Equals(strID) || !dpassword.Equals(strPassWord))
                {
                    ToXML TO = new ToXML();
                    TO.CreatXml();

                    XmlElement returnresult = TO.CreateNode("returnresult",null);
                    XmlElement returncode = TO.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);

                    XmlElement errormsg = TO.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    TO.SetNodeValue("response", returnresult);
                    strRetXml = TO.GetXmlString();
                    strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                }
                else
                {
                    ToXML TO = new ToXML();
                    TO.CreatXml();

                    XmlElement returnresult = TO.CreateNode("returnresult",null);
                    XmlElement returncode = TO.CreateNode("returncode", "1");
                    returnresult.AppendChild(returncode);

                    XmlElement errormsg = TO.CreateNode("errormsg", "成功");
                    returnresult.AppendChild(errormsg);

                    TO.SetNodeValue("response", returnresult);
                   

                    XmlElement data = TO.CreateNode("data",null);
                   
                    // Element 0 of the split is the patient id and element 1 the visit id. A zyid
                    // with no underscore makes index 1 throw IndexOutOfRangeException, which the
                    // outer catch turns into an error reply. Receipts whose TRANSACT_TYPE is '作废'
                    // (voided) are left out, and ORDER BY transact_date puts the payDetail
                    // elements in time order.
                    string strSqlRecord = "select  * from  prepayment_rcpt   where  patient_id='" + EscapeSqlLiteral(ZY_ID.Split('_')[0]) + "' and visit_id='" + EscapeSqlLiteral(ZY_ID.Split('_')[1]) + "'  AND  TRANSACT_TYPE<>'作废' order by  transact_date";
                    DataTable dtRecord = ToOracle.ExecuteSqlToDT(strSqlRecord);
                    if (dtRecord != null && dtRecord.Rows.Count > 0)
                    {
                        for ( int j= 0;j < dtRecord.Rows.Count;j++)
                        {
                            XmlElement payDetail= TO.CreateNode("payDetail",null);
                            // Unlike the visit query, an unparseable transact_date is not caught
                            // per row. It falls through to the outer catch, and the whole reply
                            // becomes an error.
                            XmlElement payTime = TO.CreateNode("payTime", DateTime.Parse(dtRecord.Rows[j]["transact_date"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                            payDetail.AppendChild(payTime);
                            // AMOUNT is copied as the database text, with no parsing or
                            // formatting.
                            XmlElement payAmount = TO.CreateNode("payAmount", dtRecord.Rows[j]["AMOUNT"].ToString());
                            payDetail.AppendChild(payAmount);
                            data.AppendChild(payDetail);
                        }
                        TO.SetNodeValue("response", data);
                        strRetXml = TO.GetXmlString();
                        strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                    }
                    else
                    {
                        // No matching receipts gives a returncode 0 reply saying there are no
                        // deposit records.
                        ToXML TO1 = new ToXML();
                        TO1.CreatXml();

                        XmlElement returnresult1 = TO1.CreateNode("returnresult",null);
                        XmlElement returncode1 = TO1.CreateNode("returncode", "0");
                        returnresult1.AppendChild(returncode1);

                        XmlElement errormsg1 = TO1.CreateNode("errormsg", "没有预交金记录！");
                        returnresult1.AppendChild(errormsg1);

                        TO1.SetNodeValue("response", returnresult1);
                        strRetXml = TO1.GetXmlString();
                        strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                    }


                }
            }
            catch (Exception ex)
            {
                // The outer catch builds the same returncode 0 error shape as every other failure
                // path.
                ToXML TO2 = new ToXML();
                TO2.CreatXml();

                XmlElement returnresult2 = TO2.CreateNode("returnresult",null);
                XmlElement returncode2 = TO2.CreateNode("returncode", "0");
                returnresult2.AppendChild(returncode2);

                XmlElement errormsg2 = TO2.CreateNode("errormsg", ex.Message);
                returnresult2.AppendChild(errormsg2);

                TO2.SetNodeValue("response", returnresult2);
                strRetXml = TO2.GetXmlString();

                strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
            }


            return strReturn;
        }

        /// <summary>
        /// Lists the unreceipted charge lines for one visit in a date window, and refuses patients
        /// whose charge type is "北京社保".
        /// </summary>
        [WebMethod(Description = "日清单查询 （不包括北京医保患者）")]
        public string QueryDailyCharge(string strXML)
        {
            string strReturn;
            try
            {
                strXML = AESHelper.AesJieMi(strXML, strKey);
                ToXML TXO = new ToXML();
                TXO.CreatXml(strXML);
                 string drequestid = TXO.GetFirstValue("request/invoker/requestid");
                string dpassword = TXO.GetFirstValue("request/invoker/password");
                string ZY_ID = TXO.GetFirstValue("request/requestdata/zyid");
                // The dates are day strings; the SQL below adds the time of day to each.
                string begin_date = TXO.GetFirstValue("request/requestdata/begin_date");
                string end_date = TXO.GetFirstValue("request/requestdata/end_date");

                if (!drequestid.Equals(strID) || !dpassword.Equals(strPassWord))
                {
                    ToXML TO = new ToXML();
                    TO.CreatXml();

                    XmlElement returnresult = TO.CreateNode("returnresult",null);
                    XmlElement returncode = TO.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);

                    XmlElement errormsg = TO.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    TO.SetNodeValue("response", returnresult);
                    strRetXml = TO.GetXmlString();
                    strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                }
                else
                {
                    // The bounds are inclusive here, unlike the strict ones in the visit query,
                    // and only lines with a null RCPT_NO are taken. The left join to pat_visit
                    // supplies charge_type. A bill line with no matching visit row keeps an empty
                    // charge_type and passes the check below.
                    string strSql = "select  * from    INP_BILL_DETAIL left join  pat_visit on\r\n             (INP_BILL_DETAIL.patient_id=pat_visit.patient_id and INP_BILL_DETAIL.visit_id=pat_visit.visit_id)     where   INP_BILL_DETAIL.patient_id='" + EscapeSqlLiteral(ZY_ID.Split('_')[0]) + "'  and  INP_BILL_DETAIL.visit_id='" + EscapeSqlLiteral(ZY_ID.Split('_')[1]) + "'  \r\n                                    and  INP_BILL_DETAIL.BILLING_DATE_TIME>=to_date('" + EscapeSqlLiteral(begin_date) + " 00:00:00','yyyy-mm-dd hh24:mi:ss')\r\n                                    and INP_BILL_DETAIL.BILLING_DATE_TIME<= to_date('" + EscapeSqlLiteral(end_date) + " 23:59:59', 'yyyy-mm-dd hh24:mi:ss')   and RCPT_NO is  null";
                    DataTable dtChangeDaily = ToOracle.ExecuteSqlToDT(strSql);

                    // The success header is built before the rows are known to exist. If there are
                    // none, it is dropped in favour of the TO2 reply.
                    ToXML TO1 = new ToXML();
                    TO1.CreatXml();

                    XmlElement returnresult1 = TO1.CreateNode("returnresult", null);
                    XmlElement returncode1 = TO1.CreateNode("returncode", "1");
                    returnresult1.AppendChild(returncode1);

                    XmlElement errormsg1 = TO1.CreateNode("errormsg", "成功");
                    returnresult1.AppendChild(errormsg1);

                    TO1.SetNodeValue("response", returnresult1);

                    XmlElement data = TO1.CreateNode("data", null);

                    if (dtChangeDaily != null && dtChangeDaily.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtChangeDaily.Rows.Count; i++)
                        {

                            XmlElement fydetail = TO1.CreateNode("fydetail", null);
                            // This returns at once from inside the loop, and the fydetail elements
                            // already added to TO1 are dropped. All rows share one patient and
                            // visit, so the check normally trips on the first row.
                            if (dtChangeDaily.Rows[i]["charge_type"].ToString().Equals("北京社保"))
                            {ToXML TO = new ToXML();
                                TO.CreatXml();

                                XmlElement returnresult = TO.CreateNode("returnresult", null);
                                XmlElement returncode = TO.CreateNode("returncode", "0");
                                returnresult.AppendChild(returncode);

                                XmlElement errormsg = TO.CreateNode("errormsg", "当前患者为北京社保患者。不允许查询相关记录！");
                                returnresult.AppendChild(errormsg);
                                TO.SetNodeValue("response", returnresult);
                                strRetXml = TO.GetXmlString();
                                strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                                return strReturn;
                            }

                                XmlElement fyflbm = TO1.CreateNode("fyflbm", dtChangeDaily.Rows[i]["CLASS_ON_INP_RCPT"].ToString());
                                fydetail.AppendChild(fyflbm);

                                // The fee class name is looked up again for each line. A code
                                // missing from INP_RCPT_FEE_DICT is labelled "未配置的分类"
                                // (unconfigured class), so the line is still listed.
                                string strType = "SELECT  * FROM  INP_RCPT_FEE_DICT   WHERE  FEE_CLASS_CODE='" + dtChangeDaily.Rows[i]["CLASS_ON_INP_RCPT"].ToString() + "'";
                                DataTable dtType = ToOracle.ExecuteSqlToDT(strType);
                                if (dtType != null && dtType.Rows.Count > 0) 
                                {
                                    XmlElement fyflmc = TO1.CreateNode("fyflmc", dtType.Rows[0]["FEE_CLASS_NAME"].ToString());
                                    fydetail.AppendChild(fyflmc);
                                }
                                else 
                                {
                                    XmlElement fyflmc = TO1.CreateNode("fyflmc", "未配置的分类");
                                    fydetail.AppendChild(fyflmc);
                                }
                                



                                // Name, spec, units, price, quantity and amount are copied as the
                                // database text.
                                XmlElement fymc = TO1.CreateNode("fymc", dtChangeDaily.Rows[i]["ITEM_NAME"].ToString());
                                fydetail.AppendChild(fymc);

                                XmlElement Specification = TO1.CreateNode("Specification", dtChangeDaily.Rows[i]["ITEM_SPEC"].ToString());
                                fydetail.AppendChild(Specification);

                                XmlElement unit = TO1.CreateNode("unit", dtChangeDaily.Rows[i]["UNITS"].ToString());
                                fydetail.AppendChild(unit);

                                XmlElement unitPrice = TO1.CreateNode("unitPrice", dtChangeDaily.Rows[i]["ITEM_PRICE"].ToString());
                                fydetail.AppendChild(unitPrice);

                                XmlElement amount = TO1.CreateNode("amount", dtChangeDaily.Rows[i]["AMOUNT"].ToString());
                                fydetail.AppendChild(amount);

                                XmlElement je = TO1.CreateNode("je", dtChangeDaily.Rows[i]["CHARGES"].ToString());
                                fydetail.AppendChild(je);

                                data.AppendChild(fydetail);
                            }
                        // The data block is placed under response after the header that was added
                        // before the loop.
                        TO1.SetNodeValue("response", data);
                        strRetXml = TO1.GetXmlString();
                        strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                    }
                    else
                    {
                        // An empty result, such as a window with only receipted lines, gives
                        // returncode 0 with a no-data message.
                        ToXML TO2 = new ToXML();
                        TO2.CreatXml();

                        XmlElement returnresult2 = TO2.CreateNode("returnresult",null);
                        XmlElement returncode2 = TO2.CreateNode("returncode", "0");
                        returnresult2.AppendChild(returncode2);

                        XmlElement errormsg2 = TO2.CreateNode("errormsg", "没有查询到有效数据！");
                        returnresult2.AppendChild(errormsg2);

                        TO2.SetNodeValue("response", returnresult2);
                        strRetXml = TO2.GetXmlString();

                        strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                    }


                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a zyid without an underscore, end here as a returncode 0
                // reply.
                ToXML TO3 = new ToXML();
                TO3.CreatXml();

                XmlElement returnresult3 = TO3.CreateNode("returnresult",null);
                XmlElement returncode3 = TO3.CreateNode("returncode", "0");
                returnresult3.AppendChild(returncode3);

                XmlElement errormsg3 = TO3.CreateNode("errormsg", ex.Message);
                returnresult3.AppendChild(errormsg3);

                TO3.SetNodeValue("response", returnresult3);
                strRetXml = TO3.GetXmlString();

                strReturn = AESHelper.AesJiaMi(strRetXml, strKey);

            }


            return strReturn;
        }

        /// <summary>
        /// Returns the total charges of one visit, one entry per fee class.
        /// </summary>
        [WebMethod(Description = "住院账单查询")]
        public string QueryBillCharge(string strXML)
        {
            string strReturn;
            try
            {
                strXML = AESHelper.AesJieMi(strXML, strKey);
                ToXML TXO = new ToXML();
                TXO.CreatXml(strXML);
                string drequestid = TXO.GetFirstValue("request/invoker/requestid");
                string dpassword = TXO.GetFirstValue("request/invoker/password");
                string ZY_ID = TXO.GetFirstValue("request/requestdata/zyid");
                if (!drequestid.Equals(strID) || !dpassword.Equals(strPassWord))
                {
                    ToXML TO = new ToXML();
                    TO.CreatXml();

                    XmlElement returnresult = TO.CreateNode("returnresult",null);
                    XmlElement returncode = TO.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);

                    XmlElement errormsg = TO.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);
                    TO.SetNodeValue("response", returnresult);
                    strRetXml = TO.GetXmlString();
                    strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                }
                else
                {
                    // Lines are grouped by fee class and CHARGES is summed; max() only fetches the
                    // class name, which is not in the GROUP BY. Two lines of one class at 30 and
                    // 20 give a single row with CHARGES 50. Lines whose CLASS_ON_INP_RCPT has no
                    // dictionary entry all share one group, keyed by a null B.FEE_CLASS_CODE.
                    // There is no date or RCPT_NO filter, so the whole visit is covered.
                    string strSql = "select SUM(CHARGES)CHARGES, max(FEE_CLASS_NAME) FEE_CLASS_NAME, FEE_CLASS_CODE from inp_bill_detail A\r\n                                                        LEFT JOIN INP_RCPT_FEE_DICT B ON\r\n                                                        (A.CLASS_ON_INP_RCPT = B.FEE_CLASS_CODE) WHERE\r\n                                                         PATIENT_ID = '" + EscapeSqlLiteral(ZY_ID.Split('_')[0]) + "' AND VISIT_ID = '" + EscapeSqlLiteral(ZY_ID.Split('_')[1]) + "'\r\n                                                         GROUP BY B.FEE_CLASS_CODE ";
                    DataTable dtBill = ToOracle.ExecuteSqlToDT(strSql);
                    ToXML TO1 = new ToXML();
                    TO1.CreatXml();

                    XmlElement returnresult1 = TO1.CreateNode("returnresult", null);
                    XmlElement returncode1 = TO1.CreateNode("returncode", "1");
                    returnresult1.AppendChild(returncode1);

                    XmlElement errormsg1 = TO1.CreateNode("errormsg", "成功");
                    returnresult1.AppendChild(errormsg1);

                    TO1.SetNodeValue("response", returnresult1);

                    XmlElement data = TO1.CreateNode("data", null);

                    if (dtBill != null && dtBill.Rows.Count > 0)
                    {
                        for (int i = 0; i < dtBill.Rows.Count; i++)
                        {
                            XmlElement fydetail = TO1.CreateNode("fydetail", null);
                            // FEE_CLASS_CODE and FEE_CLASS_NAME print as empty text when the
                            // database value is null.
                            XmlElement fyflbm = TO1.CreateNode("fyflbm", dtBill.Rows[i]["FEE_CLASS_CODE"].ToString());
                            fydetail.AppendChild(fyflbm);



                            XmlElement fyflmc = TO1.CreateNode("fyflmc", dtBill.Rows[i]["FEE_CLASS_NAME"].ToString());
                            fydetail.AppendChild(fyflmc);

                            // fee is the summed CHARGES for the class, copied as the database
                            // text.
                            XmlElement fee = TO1.CreateNode("fee", dtBill.Rows[i]["CHARGES"].ToString());
                            fydetail.AppendChild(fee);

                            data.AppendChild(fydetail);
                        }
                        TO1.SetNodeValue("response", data);
                        strRetXml = TO1.GetXmlString();
                        strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                    }
                    else
                    {
                        // No bill lines for the visit gives returncode 0 with a no-records
                        // message.
                        ToXML TO2 = new ToXML();
                        TO2.CreatXml();

                        XmlElement returnresult2 = TO2.CreateNode("returnresult",null);
                        XmlElement returncode2 = TO2.CreateNode("returncode", "0");
                        returnresult2.AppendChild(returncode2);

                        XmlElement errormsg2 = TO2.CreateNode("errormsg", "没有查询的需要的记录！");
                        returnresult2.AppendChild(errormsg2);

                        TO2.SetNodeValue("response", returnresult2);
                        strRetXml = TO2.GetXmlString();

                        strReturn = AESHelper.AesJiaMi(strRetXml, strKey);
                    }


                }
            }
            catch (Exception ex)
            {
                // A zyid without an underscore or any query failure ends here as a returncode 0
                // reply.
                ToXML TO3 = new ToXML();
                TO3.CreatXml();

                XmlElement returnresult3 = TO3.CreateNode("returnresult",null);
                XmlElement returncode3 = TO3.CreateNode("returncode", "0");
                returnresult3.AppendChild(returncode3);

                XmlElement errormsg3 = TO3.CreateNode("errormsg", ex.Message);
                returnresult3.AppendChild(errormsg3);

                TO3.SetNodeValue("response", returnresult3);
                strRetXml = TO3.GetXmlString();

                strReturn = AESHelper.AesJiaMi(strRetXml, strKey);

            }


            return strReturn;
        }

        /// <summary>
        /// Formats the current time with strFlag, a .NET custom format such as "yyyy-MM-dd
        /// HH:mm:ss".
        /// </summary>
        public string GetNowDate(string strFlag)
        {
            // The web server's clock is the starting value. It is kept only when the sysdate query
            // gives no table or no rows.
            string strNewDate = System.DateTime.Now.ToString(strFlag);

            //取当前时间
            string strSql = "select  sysdate as systemdate from dual";
            DataTable dtSystem = ToOracle.ExecuteSqlToDT(strSql);
            if (dtSystem != null && dtSystem.Rows.Count > 0)
            {
                // The database time is read back by printing the cell and parsing it again. Both
                // steps use the current culture, so the value is re-read as the same time before
                // strFlag is applied.
                strNewDate = System.DateTime.Parse(dtSystem.Rows[0]["systemdate"].ToString()).ToString(strFlag);
            }

            return strNewDate;



        }

        /// <summary>
        /// Re-formats a date string with strFlag. DateTime.Parse is not guarded here, so
        /// unparseable input throws to the caller.
        /// </summary>
        public string FormatDate(string strDate, string strFlag)
        {
            string strNewDate = System.DateTime.Parse(strDate).ToString(strFlag);
            return strNewDate;
        }

    }
}
