/*
 * Exposes self-service web methods that each take one request XML string, read its fields under
 * Request/, query or change Oracle card and prepayment tables, and return a response XML string.
 * Each call builds its own ToXML response, SQL text and database connection, so no state is shared
 * between calls. One call order matters: DoPrePay only accepts a card that has a medical_card_memo
 * row with ACCOUNT_STATUS '0', which is the status BindBankCard writes. Every method adds
 * ResultCode (0 or -1) and ErrorMsg under response, turns any exception into -1 with the exception
 * text, and logs input and output through AddLog before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Data;
using SystemModel.DisposeModel;
using DataModel.EnumModel;
using System.Xml;
using System.Data.SqlClient;
using System.Web.Configuration;
using System.Text.RegularExpressions;

namespace SelfPaying
{
    /// <summary>
    /// PortForm 的摘要说明
    /// </summary>
    public partial class PortForm : System.Web.Services.WebService
    {
        #region 实名认证
        /// <summary>
        /// Updates the archive row in pat_card_memo that matches the card number and card type, and
        /// the patient when one is given. Returns ResultCode 0 only when a matching row exists and
        /// the update batch reports a non-negative result.
        /// </summary>
        [WebMethod(Description = "实名认证/更新患者信息")]
        public string UpdateCardInfo(string strXML)
        {
            //创建返回化对象
            ToXML objReturn = new ToXML();
            // The response document is created before the try, so the catch block can still add
            // ResultCode and ErrorMsg to it.
            objReturn.CreatXml();
            try
            {
                //创建返回化对象
                ToXML objTo = new ToXML();
                // Any exception raised while loading the request or reading its values is handled
                // by the catch block, which answers with ResultCode -1.
                objTo.CreatXml(strXML);
                //获取交易代码
                string strTransCode = objTo.GetFirstValue("Request/TransCode");
                //卡类型
                string strCardTypeID = objTo.GetFirstValue("Request/CardTypeID");
                //自助卡-转医院识别的卡类型
                string CardType = Enum.GetName(typeof(clsEnum.CardTypeID), int.Parse(strCardTypeID));
                //卡号
                string CardNO = objTo.GetFirstValue("Request/CardNO");
                //患者ID
                string PatientID = objTo.GetFirstValue("Request/PatientID");
                //患者姓名
                string PatientName = objTo.GetFirstValue("Request/PatientName");
                //患者性别
                string strPatientSexID = objTo.GetFirstValue("Request/PatientSexID");
                //自助卡-转医院识别的性别
                string PatientSex = Enum.GetName(typeof(clsEnum.PersonSexID), int.Parse(strPatientSexID));
                //出生日期
                string Birthday = objTo.GetFirstValue("Request/Birthday");
                //患者年龄
                string strPatientAge = objTo.GetFirstValue("Request/PatientAge");
                //身份证号
                string strIDCardNO = objTo.GetFirstValue("Request/IDCardNO");
                //地址
                string Address = objTo.GetFirstValue("Request/Address");
                //手机
                string Mobile = objTo.GetFirstValue("Request/Mobile");
                //密码
                string Password = objTo.GetFirstValue("Request/Password");
                //用户ID
                string strUserID = objTo.GetFirstValue("Request/UserID");
                //是否实名认证标记
                string strIsFormal = objTo.GetFirstValue("Request/IsFormal");
                //患者类型
                string PersonType = objTo.GetFirstValue("Request/PersonType");

                // CardType and PatientSex above come from Enum.GetName over int.Parse of the
                // request value. int.Parse throws on a missing or non-numeric value, which ends in
                // the catch. A number the enum does not define gives a null name instead of an
                // exception.
                List<string> strList = new List<string>();

                // Values are passed through EscapeSqlLiteral before being joined into the SQL
                // text. The lookup always filters on card_no and card_type. The patient_id filter
                // is added only when PatientID is non-blank after trimming.
                string strSql = "select  * from pat_card_memo  where card_no='" + EscapeSqlLiteral(CardNO) + "' and card_type='" + EscapeSqlLiteral(CardType) + "'";
                if (PatientID.Trim().Length > 0)
                {
                    strSql += " and patient_id='" + EscapeSqlLiteral(PatientID) + "' ";
                }
                DataTable dt_PatientMsg = ToOracle.ExecuteSqlToDT(strSql);
                // The update runs only when the lookup returns at least one row. An empty or null
                // table gives the "patient not found" answer, and no UPDATE is issued.
                if (dt_PatientMsg != null && dt_PatientMsg.Rows.Count > 0)
                {
                    // One UPDATE statement is built. Columns whose value is an SQL expression
                    // (sysdate, to_date) are passed with "2", plain text values with "0", and the
                    // last column set with "1".
                    ToOraclSql sql = new ToOraclSql();
                    sql.SetTableName("pat_card_memo");
                    sql.SetUpdate("EXPIRATION_DATE", "sysdate", "2");
                    sql.SetUpdate("NAME", PatientName, "0");
                    sql.SetUpdate("SEX", PatientSex, "0");
                    // Birthday is escaped and placed inside to_date with format yyyy-mm-dd, so the
                    // request must send text such as 1990-05-17.
                    sql.SetUpdate("DATE_OF_BIRTH", "to_date('" + EscapeSqlLiteral(Birthday) + "','yyyy-mm-dd')", "2");
                    // NATION and FLAG are written as empty strings, and IDENTITY and CHARGE_TYPE
                    // as fixed constants. Whatever the row held in these columns is overwritten on
                    // every call.
                    sql.SetUpdate("NATION", "", "0");
                    sql.SetUpdate("ID_NO", strIDCardNO, "0");
                    sql.SetUpdate("IDENTITY", "一般人员", "0");
                    sql.SetUpdate("CHARGE_TYPE", "自费", "0");
                    sql.SetUpdate("FLAG", "", "0");
                    sql.SetUpdate("OPERATOR", strUserID, "0");
                    sql.SetUpdate("PHONE_NUMBER", Mobile, "1");
                    // The WHERE clause mirrors the lookup. With no PatientID, every row with this
                    // card number and card type is updated, not just one.
                    if (PatientID.Trim().Length > 0)
                    {
                        sql.SetWhere("PATIENT_ID", PatientID.Trim(), "=", "0");
                    }
                    sql.SetWhere("CARD_NO", CardNO, "=", "0");
                    sql.SetWhere("CARD_TYPE", CardType, "=", "1");
                    strList.Add(sql.GetUpdate());

                    ToOracleObj objA = new ToOracleObj();
                    objA.InitDB();
                    // The list holds one statement here. A result of zero or more counts as
                    // success, and a negative result gives "修改失败".
                    int intResult = objA.ExecuteSqlIn(strList);
                    objA.CloseDB();
                    if (intResult >= 0)
                    {
                        XmlElement objResult = objReturn.CreateNode("ResultCode", "0");
                        objReturn.SetNodeValue("response", objResult);
                        XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "成功实名认证并修改了档案信息！");
                        objReturn.SetNodeValue("response", exResultMsg);
                    }
                    else
                    {
                        XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                        objReturn.SetNodeValue("response", objResult);
                        XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "修改失败！");
                        objReturn.SetNodeValue("response", exResultMsg);
                    }
                }
                else
                {
                    XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                    objReturn.SetNodeValue("response", objResult);
                    XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "实名认证失败，当前未查询到需要修改的患者信息！");
                    objReturn.SetNodeValue("response", exResultMsg);
                }
            }
            catch (Exception ex)
            {
                //设入返回码
                XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                objReturn.SetNodeValue("response", objResult);
                //设置错误信息
                XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                objReturn.SetNodeValue("response", exResultMsg);
            }

            // The Password element is masked before logging. Singleline lets .*? cross line
            // breaks, and the lazy match stops at the first closing tag, so
            // <Password>1234</Password> is logged as <Password>***</Password>. A null request is
            // logged as null.
            string strLogXML = strXML == null ? null : Regex.Replace(strXML, "<Password>.*?</Password>", "<Password>***</Password>", RegexOptions.Singleline);
            // Logging runs after the success, failure and exception paths alike, so every call
            // leaves one log entry with its input and output.
            AddLog.AddTxt("接口名称：UpdateCardInfo入参：" + strLogXML + "出参：" + objReturn.GetXmlString(), "接口出入参", "Log");
            return objReturn.GetXmlString();
        }
        #endregion

        #region 用户查卡
        /// <summary>
        /// Looks up the cards bound to the patient whose ID number is sent. Lists each card's
        /// number and account status, or returns -1 when none is found.
        /// </summary>
        [WebMethod(Description = "是否已发卡—查人")]
        public string ChenkUserHaveCard(string strXML)
        {
            //创建返回化对象
            ToXML objReturn = new ToXML();
            objReturn.CreatXml();
            try
            {
                //创建返回化对象
                ToXML objTo = new ToXML();
                objTo.CreatXml(strXML);
                //获取交易代码
                string strTransCode = objTo.GetFirstValue("Request/TransCode");
                //身份证号
                string strIDCardNO = objTo.GetFirstValue("Request/IDCardNO");
                //用户ID
                string strUserID = objTo.GetFirstValue("Request/UserID");
                // The left join matches on both patient_id and card_no. The
                // "medical_card_memo.patient_id is not null" filter then drops archive rows with
                // no bound card, so only patients with a matching card row are returned.
                string strSql = @"select medical_card_memo.* from pat_card_memo 
                                 left join medical_card_memo
                                 on(pat_card_memo.patient_id = medical_card_memo.patient_id 
                                and pat_card_memo.card_no=medical_card_memo.card_no)
                                 where id_no = '" + EscapeSqlLiteral(strIDCardNO) + "' and medical_card_memo.patient_id is not null";
                DataTable dt_PatientCardMsg = ToOracle.ExecuteSqlToDT(strSql);

                // ResultCode 0 means at least one bound card was found.
                if (dt_PatientCardMsg != null && dt_PatientCardMsg.Rows.Count > 0)
                {
                    //设入返回码
                    XmlElement objResult = objReturn.CreateNode("ResultCode", "0");
                    objReturn.SetNodeValue("response", objResult);
                    //设置错误信息
                    XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "改患者已经发卡，以下是发卡信息！");
                    objReturn.SetNodeValue("response", exResultMsg);
                    // All items are collected under one List element, which is attached to
                    // response after the loop. For example, two bound cards give a List with two
                    // Item children, each holding CardNO and AccountStatus values from the
                    // medical_card_memo columns.
                    XmlElement List = objReturn.CreateNode("List");
                    for (int i = 0; i < dt_PatientCardMsg.Rows.Count; i++)
                    {
                        DataRow dr = dt_PatientCardMsg.Rows[i];
                        XmlElement Item = objReturn.CreateNode("Item");
                        XmlElement CardNO = objReturn.CreateNode("CardNO", dr["card_no"].ToString());
                        Item.AppendChild(CardNO);
                        XmlElement CardStatus = objReturn.CreateNode("CardStatus", dr["account_status"].ToString());
                        Item.AppendChild(CardStatus);
                        List.AppendChild(Item);
                    }
                    objReturn.SetNodeValue("response", List);
                }
                else
                {
                    //设入返回码
                    XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                    objReturn.SetNodeValue("response", objResult);
                    //设置错误信息
                    XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "该患者还未发卡！");
                    objReturn.SetNodeValue("response", exResultMsg);
                    // On "not found", a single Item with empty CardNO and CardStatus goes directly
                    // under response with no List wrapper. Callers must therefore accept both
                    // response shapes.
                    XmlElement Item = objReturn.CreateNode("Item");
                    XmlElement CardNO = objReturn.CreateNode("CardNO", "");
                    Item.AppendChild(CardNO);
                    XmlElement CardStatus = objReturn.CreateNode("CardStatus", "");
                    Item.AppendChild(CardStatus);
                    objReturn.SetNodeValue("response", Item);
                }
            }
            catch (Exception ex)
            {
                //设入返回码
                XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                objReturn.SetNodeValue("response", objResult);
                //设置错误信息
                XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                objReturn.SetNodeValue("response", exResultMsg);
                // The exception path answers with the same empty Item shape as the not-found path.
                XmlElement Item = objReturn.CreateNode("Item");
                XmlElement CardNO = objReturn.CreateNode("CardNO", "");
                Item.AppendChild(CardNO);
                XmlElement CardStatus = objReturn.CreateNode("CardStatus", "");
                Item.AppendChild(CardStatus);
                objReturn.SetNodeValue("response", Item);
            }

            AddLog.AddTxt("接口名称：ChenkUserHaveCard入参：" + strXML + "出参：" + objReturn.GetXmlString(), "接口出入参", "Log");
            return objReturn.GetXmlString();
        }
        #endregion

        #region 银行卡绑定
        /// <summary>
        /// Adds a medical_card_memo row that links a card to the patient found by ID number. It
        /// refuses the request when that patient already has a row with the same card number.
        /// </summary>
        [WebMethod(Description = "银行卡绑定")]
        public string BindBankCard(string strXML)
        {
            //创建返回化对象
            ToXML objReturn = new ToXML();
            objReturn.CreatXml();
            try
            {
                //创建返回化对象
                ToXML objTo = new ToXML();
                objTo.CreatXml(strXML);
                #region 参数解释
                //获取交易代码
                string strTransCode = objTo.GetFirstValue("Request/TransCode");
                // 卡类型
                string strCardTypeID = objTo.GetFirstValue("Request/CardTypeID");
                //转换成医院的卡类型
                string CardType = Enum.GetName(typeof(clsEnum.CardTypeID), int.Parse(strCardTypeID));
                //卡号
                string CardNO = objTo.GetFirstValue("Request/CardNO");
                //姓名
                string PatientName = objTo.GetFirstValue("Request/PatientName");
                //身份证号
                string IDCardNO = objTo.GetFirstValue("Request/IDCardNO");
                //用户ID
                string UserID = objTo.GetFirstValue("Request/UserID");
                #endregion 
                List<string> strList = new List<string>();
                // The patient is found by ID number alone. When several archive rows share the ID
                // number, only the patient_id of the first row is used, both here and in the
                // insert.
                string strPatientMsgSql = "select  * from pat_card_memo  where id_no='" + EscapeSqlLiteral(IDCardNO) + "'";
                DataTable dt_PatientMsg = ToOracle.ExecuteSqlToDT(strPatientMsgSql);
                if (dt_PatientMsg != null && dt_PatientMsg.Rows.Count > 0)
                {
                    // The duplicate check uses patient_id and card_no but not card_type. The same
                    // number already bound under another card type still counts as bound and is
                    // rejected.
                    string IsHavenCardSql = "   select  * from  medical_card_memo  where patient_id='" + EscapeSqlLiteral(dt_PatientMsg.Rows[0]["patient_id"].ToString()) + "' and card_no='" + EscapeSqlLiteral(CardNO) + "'";
                    DataTable dt_CardMsg = ToOracle.ExecuteSqlToDT(IsHavenCardSql);
                    //判断当前是否绑定过
                    if (dt_CardMsg != null && dt_CardMsg.Rows.Count > 0)
                    {
                        //设入返回码
                        XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                        objReturn.SetNodeValue("response", objResult);
                        //设置错误信息
                        XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "该患者的改银行卡已经绑定了！");
                        objReturn.SetNodeValue("response", exResultMsg);
                    }
                    else
                    {
                        // The new row has ACCOUNT_STATUS "0", which is the status DoPrePay
                        // requires. It also gets a fixed expiration of 2100-01-01, OPERATE_DATE
                        // set to sysdate, a zero CARD_MONEY and empty text in the other columns.
                        // The last column is passed with "1".
                        ToOraclSql sql = new ToOraclSql();
                        sql.SetTableName("medical_card_memo");
                        sql.SetInsert("PATIENT_ID", dt_PatientMsg.Rows[0]["patient_id"].ToString(), "0");
                        sql.SetInsert("CARD_NO", CardNO, "0");
                        sql.SetInsert("CARD_TYPE", CardType, "0");
                        sql.SetInsert("EXPIRATION_DATE", "to_date('2100-01-01','yyyy-mm-dd')", "2");
                        sql.SetInsert("ACCOUNT_STATUS", "0", "0");
                        sql.SetInsert("ALERGY_DRUGS", "", "0");
                        sql.SetInsert("DIAG1", "", "0");
                        sql.SetInsert("DIAG2", "", "0");
                        sql.SetInsert("DIAG3", "", "0");
                        sql.SetInsert("BLOOD_TYPE", "", "0");
                        sql.SetInsert("ACCOUNT_PWD", "", "0");
                        sql.SetInsert("RCPT_NO", "", "0");
                        sql.SetInsert("FLAG", "", "0");
                        sql.SetInsert("OPERATOR_NO", UserID, "0");
                        sql.SetInsert("OPERATE_DATE", "sysdate", "2");
                        sql.SetInsert("CARD_MONEY", "0.00", "0");
                        sql.SetInsert("PSW", "", "1");
                        strList.Add(sql.GetInsert());


                        ToOracleObj objA = new ToOracleObj();
                        objA.InitDB();
                        // A non-negative result is reported as a successful binding, and a
                        // negative one as a write failure.
                        int intResult = objA.ExecuteSqlIn(strList);
                        objA.CloseDB();
                        if (intResult >= 0)
                        {
                            //设入返回码
                            XmlElement objResult = objReturn.CreateNode("ResultCode", "0");
                            objReturn.SetNodeValue("response", objResult);
                            //设置错误信息
                            XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "银行卡绑定成功！");
                            objReturn.SetNodeValue("response", exResultMsg);
                        }
                        else
                        {
                            //设入返回码
                            XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                            objReturn.SetNodeValue("response", objResult);
                            //设置错误信息
                            XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "银行卡绑定写入失败！");
                            objReturn.SetNodeValue("response", exResultMsg);
                        }
                    }
                }
                else
                {
                    //设入返回码
                    XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                    objReturn.SetNodeValue("response", objResult);
                    //设置错误信息
                    XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "银行卡绑定失败,当前没有患者的档案信息！");
                    objReturn.SetNodeValue("response", exResultMsg);
                }
            }
            catch (Exception ex)
            {
                //设入返回码
                XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                objReturn.SetNodeValue("response", objResult);
                //设置错误信息
                XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "系统错误："+ex.ToString());
                objReturn.SetNodeValue("response", exResultMsg);

            }
            AddLog.AddTxt("接口名称：BindBankCard入参：" + strXML + "出参：" + objReturn.GetXmlString(), "接口出入参", "Log");
            return objReturn.GetXmlString();
        }
        #endregion

        #region 银行卡解绑
        /// <summary>
        /// Deletes the medical_card_memo row that ties this card number and card type to the
        /// patient found by ID number. It answers -1 when no such row exists.
        /// </summary>
        [WebMethod(Description = "银行卡解绑")]
        public string UnBindBankCard(string strXML)
        {
            //创建返回化对象
            ToXML objReturn = new ToXML();
            objReturn.CreatXml();
            try
            {
                //创建返回化对象
                ToXML objTo = new ToXML();
                objTo.CreatXml(strXML);
                #region 参数解释
                //获取交易代码
                string strTransCode = objTo.GetFirstValue("Request/TransCode");
                // 卡类型
                string strCardTypeID = objTo.GetFirstValue("Request/CardTypeID");
                //转换成医院卡识别的类型
                string CardType = Enum.GetName(typeof(clsEnum.CardTypeID), int.Parse(strCardTypeID));
                //卡号
                string CardNO = objTo.GetFirstValue("Request/CardNO");
                //姓名
                string PatientName = objTo.GetFirstValue("Request/PatientName");
                //身份证号
                string IDCardNO = objTo.GetFirstValue("Request/IDCardNO");
                //用户ID
                string UserID = objTo.GetFirstValue("Request/UserID");
                #endregion 
                // As in BindBankCard, the first archive row with the ID number decides which
                // patient_id is used.
                string strPatientMsgSql = " select  * from pat_card_memo  where id_no='" + EscapeSqlLiteral(IDCardNO) + "'";
                DataTable dt_PatientMsg = ToOracle.ExecuteSqlToDT(strPatientMsgSql);
                if (dt_PatientMsg != null && dt_PatientMsg.Rows.Count > 0)
                {
                    // Unlike the binding check, this check also filters on card_type. The DELETE
                    // below uses exactly the same three conditions, so it removes only rows that
                    // this check has found.
                    string IsHaveCardSql = "select  * from  medical_card_memo  where patient_id='" + EscapeSqlLiteral(dt_PatientMsg.Rows[0]["patient_id"].ToString()) + "' and card_no='" + EscapeSqlLiteral(CardNO) + "' and card_type='" + EscapeSqlLiteral(CardType) + "'";
                    DataTable dt_BankCardMsg = ToOracle.ExecuteSqlToDT(IsHaveCardSql);
                    if (dt_BankCardMsg != null && dt_BankCardMsg.Rows.Count > 0)
                    {
                        string strSql = "delete from medical_card_memo  where patient_id='" + EscapeSqlLiteral(dt_PatientMsg.Rows[0]["patient_id"].ToString()) + "' and card_no='" + EscapeSqlLiteral(CardNO) + "' and card_type='" + EscapeSqlLiteral(CardType) + "'";
                        ToOracleObj objA = new ToOracleObj();
                        objA.InitDB();
                        // The single-string form of ExecuteSqlIn is used here because only one
                        // statement runs. The same non-negative success rule applies.
                        int intResult = objA.ExecuteSqlIn(strSql);
                        objA.CloseDB();
                        if (intResult >= 0)
                        {
                            //设入返回码
                            XmlElement objResult = objReturn.CreateNode("ResultCode", "0");
                            objReturn.SetNodeValue("response", objResult);
                            //设置错误信息
                            XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "银行卡解绑成功！");
                            objReturn.SetNodeValue("response", exResultMsg);
                        }
                        else
                        {
                            //设入返回码
                            XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                            objReturn.SetNodeValue("response", objResult);
                            //设置错误信息
                            XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "银行卡解绑时SQL执行错误！");
                            objReturn.SetNodeValue("response", exResultMsg);
                        }
                    }
                    else
                    {
                        //设入返回码
                        XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                        objReturn.SetNodeValue("response", objResult);
                        //设置错误信息
                        XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "该患者还没有绑定这个卡，无需银行卡解绑！");
                        objReturn.SetNodeValue("response", exResultMsg);
                    }

                }
                else
                {
                    //设入返回码
                    XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                    objReturn.SetNodeValue("response", objResult);
                    //设置错误信息
                    XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "银行卡解绑失败,没有该患者的相关信息！");
                    objReturn.SetNodeValue("response", exResultMsg);
                }
            }
            catch (Exception ex)
            {
                //设入返回码
                XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                objReturn.SetNodeValue("response", objResult);
                //设置错误信息
                XmlElement exResultMsg = objReturn.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                objReturn.SetNodeValue("response", exResultMsg);

            }
            AddLog.AddTxt("接口名称：UnBindBankCard入参：" + strXML + "出参：" + objReturn.GetXmlString(), "接口出入参", "Log");
            return objReturn.GetXmlString();
        }
        #endregion

        #region 门诊充值
        /// <summary>
        /// Records outpatient prepayments for an active bound card. Each payment entry in the
        /// request becomes one prepayment_rcpt row, plus an extension row when transaction details
        /// are sent. All rows are written in one batch, and the response reports the receipt
        /// numbers, the latest transaction time and the summed unused amount.
        /// </summary>
        [WebMethod(Description = "银行卡绑定门诊充值")]
        public string DoPrePay(string strXML)
        {
            //创建返回化对象
            ToXML objReturn = new ToXML();
            objReturn.CreatXml();
            try
            {
                //创建返回化对象
                ToXML objTo = new ToXML();
                objTo.CreatXml(strXML);
                #region 参数解释
                //获取交易代码
                string strTransCode = objTo.GetFirstValue("Request/TransCode");
                // 卡类型
                string strCardTypeID = objTo.GetFirstValue("Request/CardTypeID");
                //转化成医院卡识别的类型
                string CardType = Enum.GetName(typeof(clsEnum.CardTypeID), int.Parse(strCardTypeID));
                //卡号
                string CardNO = objTo.GetFirstValue("Request/CardNO");
                //自助机的患者ID
                string PatientID = objTo.GetFirstValue("Request/PatientID");
                //用户ID
                string UserID = objTo.GetFirstValue("Request/UserID");
                #endregion 
                // This first builder is replaced by a fresh ToOraclSql for each payment entry, so
                // one entry's columns never carry into the next.
                ToOraclSql sql = new ToOraclSql();
                List<string> strList = new List<string>();
                string RtnResult = "";
                string PayWay = "";
                // PatientID is taken straight from the request. The card must be bound to that
                // patient with this number and type, and must have ACCOUNT_STATUS '0'. Any other
                // status gives the "no card to recharge" answer.
                string strCardSql = "   select  * from  medical_card_memo  where patient_id='" + EscapeSqlLiteral(PatientID) + "' and card_no='" + EscapeSqlLiteral(CardNO) + "'  and card_type='" + EscapeSqlLiteral(CardType) + "' AND ACCOUNT_STATUS='0'";
                DataTable dt_CardMsg = ToOracle.ExecuteSqlToDT(strCardSql);
                if (dt_CardMsg != null && dt_CardMsg.Rows.Count > 0)
                {
                    // GetNodes fills objTo.objNodes with the nodes matching Request/List. For each
                    // match, only the children of its first child are read, for example the
                    // PayTypeID, Amount and POSTransNo elements inside the first Item.
                    objTo.GetNodes("Request/List");
                    foreach (XmlNode node in objTo.objNodes)
                    {
                        string PayTypeID = "";
                        string PayType = "";
                        string WXID = "";
                        string PayAmount = "";


                        //获取列表中每个节点的值
                        XmlNodeList list = node.ChildNodes[0].ChildNodes;
                        // Child elements are matched by name, and their order does not matter.
                        // Names other than PayTypeID, Amount and POSTransNo are ignored.
                        foreach (XmlNode itenNode in list)
                        {
                            //每个节点的name
                            string strItemName = itenNode.Name;
                            //每个节点的值
                            string strItemValue = itenNode.InnerXml.ToString();

                            if (strItemName.Equals("PayTypeID"))
                            {
                                // PayTypeID values 0 to 7 map to the hospital's payment-way names.
                                // Any other value, or a missing PayTypeID, leaves PayType as an
                                // empty string.
                                switch (strItemValue)
                                {
                                    case "0": PayType = "自现金";
                                        break;
                                    case "1": PayType = "自银行卡";
                                        break;
                                    case "2": PayType = "自预交金";
                                        break;
                                    case "3": PayType = "自消费卡";
                                        break;
                                    case "4": PayType = "自三方";
                                        break;
                                    case "5": PayType = "自医保";
                                        break;
                                    case "6": PayType = "自支付宝";
                                        break;
                                    case "7": PayType = "自微信";
                                        break;
                                }
                            }
                            // PayWay is reassigned after every child element, so by the end of the
                            // entry it always equals PayType. PAY_WAY and BANK therefore receive
                            // the same text.
                            PayWay = PayType;
                            if (strItemName.Equals("Amount"))
                            {
                                PayAmount = strItemValue;

                            }
                            // POSTransNo holds a '|'-separated string. Its parts are split into
                            // the extension row further down.
                            if (strItemName.Equals("POSTransNo"))
                            {
                                WXID = strItemValue;
                            }
                        }
                        sql = new ToOraclSql();
                        sql.SetTableName("prepayment_rcpt");
                        sql.SetInsert("PATIENT_ID", PatientID, "0");
                        // Each entry draws a new sequence value when its statement is built,
                        // before the batch runs. LPAD pads the value to six characters, so 42
                        // becomes 000042 and the receipt number becomes ZZ000042. Oracle's LPAD
                        // also cuts longer values down to their first six characters.
                        string GetRcptOrderNumSql = @"SELECT  LPAD(TO_CHAR(sq_patid.nextval),6,'0') ORDERNUM FROM DUAL ";
                        DataTable dtGetOrder = ToOracle.ExecuteSqlToDT(GetRcptOrderNumSql);
                        sql.SetInsert("RCPT_NO", "ZZ" + dtGetOrder.Rows[0]["ORDERNUM"].ToString(), "0");
                        // Receipt numbers are joined with a trailing comma. Two entries give
                        // "ZZ000042,ZZ000043,", which is returned as TranSerialNO.
                        RtnResult = RtnResult+ "ZZ" + dtGetOrder.Rows[0]["ORDERNUM"].ToString()+",";
                        sql.SetInsert("AMOUNT", PayAmount, "0");
                        sql.SetInsert("PAY_WAY", PayWay, "0");
                        sql.SetInsert("BANK", PayType, "0");
                        sql.SetInsert("CHECK_NO", "", "0");
                        // decimal.Parse throws on an empty or non-numeric Amount, which sends the
                        // whole call to the catch before anything is written. A positive amount is
                        // recorded as 交款, and zero or a negative amount as 结算.
                        if (decimal.Parse(PayAmount) > 0)
                        {
                            sql.SetInsert("TRANSACT_TYPE", "交款", "0");
                        }
                        else
                        {
                            sql.SetInsert("TRANSACT_TYPE", "结算", "0");
                        }
                        sql.SetInsert("TRANSACT_DATE", "sysdate", "2");
                        sql.SetInsert("OPERATOR_NO", UserID, "0");
                        sql.SetInsert("REFUNDED_RCPT_NO", "", "0");
                        sql.SetInsert("ACCT_NO", "", "0");
                        sql.SetInsert("ADDR", "", "0");
                        sql.SetInsert("CHECK_DIV", "", "0");
                        sql.SetInsert("BANK_CODE", "", "0");
                        // VISIT_ID "0" and USED_FLAG "0" are the same values the summary query
                        // after the batch filters on, so these new rows are counted in the
                        // returned Balance.
                        sql.SetInsert("VISIT_ID", "0", "0");
                        sql.SetInsert("SETTLED_NO", "", "0");
                        sql.SetInsert("USED_RCPT_NO", "", "0");
                        sql.SetInsert("USED_FLAG", "0", "0");
                        sql.SetInsert("BANK_AUOUNT_NO", "", "0");
                        sql.SetInsert("INVOICE_NO", "", "0");
                        sql.SetInsert("SERIAL_NO", "", "0");
                        sql.SetInsert("SETTLED_PRE_NO", "", "0");
                        sql.SetInsert("SETTLE_BALANCE", "", "0");
                        sql.SetInsert("WX_ORDER_NO", "", "0");
                        sql.SetInsert("CARD_NO", CardNO, "1");
                        strList.Add(sql.GetInsert());

                        // The extension row is written only when POSTransNo was sent with text.
                        if (WXID.Length > 0)
                        {
                            sql = new ToOraclSql();
                            sql.SetTableName("prepayment_rcpt_extend1");
                            string[] extend = WXID.Split('|');
                            // A first part of "0" selects the WeChat layout, which needs at least
                            // 3 parts: part 0 fills both PRE1_TYPE and PRE1_WX_NO, then parts 1
                            // and 2 follow. Any other first part selects the POS layout, which
                            // needs 8 parts, for example "1|P|B|R|T|M|D|H". Too few parts throw an
                            // IndexOutOfRangeException, which is caught.
                            if (extend[0].Equals("0"))
                            {
                                sql.SetInsert("PRE1_TYPE", extend[0], "0");
                                sql.SetInsert("PRE1_WX_NO", extend[0], "0");
                                sql.SetInsert("PRE1_WX_INDENT_NO", extend[1], "0");
                                sql.SetInsert("PRE1_WX_SERIAL_NO", extend[2], "0");
                            }
                            else
                            {
                                sql.SetInsert("PRE1_TYPE", extend[0], "0");
                                sql.SetInsert("PRE1_POS_NO", extend[1], "0");
                                sql.SetInsert("PRE1_BATCH_NO", extend[2], "0");
                                sql.SetInsert("PRE1_REFERENCE_NO", extend[3], "0");
                                sql.SetInsert("PRE1_POS_TERMINAL_NO", extend[4], "0");
                                sql.SetInsert("PRE1_BUSINESS_NO", extend[5], "0");
                                sql.SetInsert("PRE1_DATE", extend[6], "0");
                                sql.SetInsert("PRE1_TIME", extend[7], "0");
                            }
                            // PRE1_RCPT_NO and PRE1_ID both take the same receipt number as the
                            // main row, which links the extension row to its prepayment_rcpt row.
                            sql.SetInsert("PRE1_RCPT_NO", "ZZ" + dtGetOrder.Rows[0]["ORDERNUM"].ToString(), "0");
                            sql.SetInsert("PRE1_ID", "ZZ" + dtGetOrder.Rows[0]["ORDERNUM"].ToString(), "1");
                            strList.Add(sql.GetInsert());
                        }
                    }
                    //执行一次性写入预交金记录
                    ToOracleObj objA = new ToOracleObj();
                    objA.InitDB();
                    int intResult = objA.ExecuteSqlIn(strList);
                    objA.CloseDB();
                    if (intResult >= 0)
                    {
                        // The totals cover every unused row for this patient and card with
                        // visit_id '0', not only the rows just written. The Balance returned is
                        // therefore the sum of all such prepayments, including earlier ones.
                        string strSqlBackInfo = @"select max(patient_id) patient_id, wm_concat(t.rcpt_no) rcpt_no,
                                                sum(amount) amount,max(transact_date) transact_date   from  prepayment_rcpt t
                                                 where patient_id = '" + EscapeSqlLiteral(PatientID) + "' and used_flag='0' and   visit_id='0'  and CARD_NO='" + EscapeSqlLiteral(CardNO) + "'";
                        DataTable dt_result = ToOracle.ExecuteSqlToDT(strSqlBackInfo);
                        //设入返回码
                        XmlElement objResult = objReturn.CreateNode("ResultCode", "0");
                        objReturn.SetNodeValue("response", objResult);
                        //设置错误信息
                        XmlElement objResultMsgS = objReturn.CreateNode("ErrorMsg", "门诊充值成功！");
                        objReturn.SetNodeValue("response", objResultMsgS);
                        // TranSerialNO comes from RtnResult built in the loop, not from the
                        // rcpt_no list that the query returns.
                        XmlElement objTranSerialNO = objReturn.CreateNode("TranSerialNO", RtnResult);
                        objReturn.SetNodeValue("response", objTranSerialNO);
                        // TranTime is the latest transact_date among the matched rows, formatted
                        // as yyyy-MM-dd HH:mm:ss. If no row matched, the aggregate gives an empty
                        // date, and DateTime.Parse throws into the catch.
                        XmlElement objTranTime = objReturn.CreateNode("TranTime", DateTime.Parse(dt_result.Rows[0]["transact_date"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
                        objReturn.SetNodeValue("response", objTranTime);
                        // Balance is the summed amount as the database returns it, with no extra
                        // formatting.
                        XmlElement objBalance = objReturn.CreateNode("Balance", dt_result.Rows[0]["amount"].ToString());
                        objReturn.SetNodeValue("response", objBalance);
                    }
                    else
                    {
                        //设入返回码
                        XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                        objReturn.SetNodeValue("response", objResult);
                        //设置错误信息
                        XmlElement objResultMsgS = objReturn.CreateNode("ErrorMsg", "门诊充值失败，SQL执行错误！");
                        objReturn.SetNodeValue("response", objResultMsgS);
                        XmlElement objTranSerialNO = objReturn.CreateNode("TranSerialNO", "");
                        objReturn.SetNodeValue("response", objTranSerialNO);
                        XmlElement objTranTime = objReturn.CreateNode("TranTime", "");
                        objReturn.SetNodeValue("response", objTranTime);
                        XmlElement objBalance = objReturn.CreateNode("Balance", "");
                        objReturn.SetNodeValue("response", objBalance);
                    }
                }
                else
                {
                    //设入返回码
                    XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                    // When no active bound card is found, nothing is written, and TranSerialNO,
                    // TranTime and Balance are returned empty so the response keeps the same
                    // elements as on success.
                    objReturn.SetNodeValue("response", objResult);
                    //设置错误信息
                    XmlElement objResultMsgS = objReturn.CreateNode("ErrorMsg", "门诊充值失败，该患者没有这个需要充值的银行卡！");
                    objReturn.SetNodeValue("response", objResultMsgS);
                    XmlElement objTranSerialNO = objReturn.CreateNode("TranSerialNO", "");
                    objReturn.SetNodeValue("response", objTranSerialNO);
                    XmlElement objTranTime = objReturn.CreateNode("TranTime", "");
                    objReturn.SetNodeValue("response", objTranTime);
                    XmlElement objBalance = objReturn.CreateNode("Balance", "");
                    objReturn.SetNodeValue("response", objBalance);
                }
            }
            catch (Exception ex)
            {
                //设入返回码
                XmlElement objResult = objReturn.CreateNode("ResultCode", "-1");
                objReturn.SetNodeValue("response", objResult);
                //设置错误信息
                XmlElement objResultMsgS = objReturn.CreateNode("ErrorMsg", "系统错误:" + ex.ToString());
                objReturn.SetNodeValue("response", objResultMsgS);
                XmlElement objTranSerialNO = objReturn.CreateNode("TranSerialNO", "");
                objReturn.SetNodeValue("response", objTranSerialNO);
                XmlElement objTranTime = objReturn.CreateNode("TranTime", "");
                objReturn.SetNodeValue("response", objTranTime);
                XmlElement objBalance = objReturn.CreateNode("Balance", "");
                objReturn.SetNodeValue("response", objBalance);
            }

            // Unlike UpdateCardInfo, the request is logged here without any masking step.
            AddLog.AddTxt("接口名称：DoPrePay入参：" + strXML + "出参：" + objReturn.GetXmlString(), "接口出入参", "Log");
            return objReturn.GetXmlString();
        }
        #endregion

    }
}
