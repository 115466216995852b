/*
 * Confirms an outpatient self-service payment. The web method decrypts an AES-encrypted XML
 * request and checks the invoker credentials against strID and strPassWord. It builds a quoted,
 * comma-separated list of serial numbers in cfh, then reads the patient, the unpaid prescription
 * and treatment lines, a new receipt number and the patient's visits from Oracle. From these it
 * assembles one list of INSERT and UPDATE statements that record the receipt, dispensing rows,
 * bill items and payment and set the charge and billing flags on the source tables, and it hands
 * the whole list to ToOracle.ExecuteSqlIn in a single call. Every reply is XML written into
 * strRetXml (not a local) and encrypted with strKey before it is returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Xml;
using Oracle.ManagedDataAccess.Client;
using SystemModel;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        #region 自助机缴费
        /// <summary>
        /// Takes one encrypted XML string and returns one encrypted XML string. The reply's
        /// returncode is 1 only when the batch write reports more than zero affected statements or
        /// rows, and 0 for rejected credentials, missing serial numbers, no unpaid rows, a failed
        /// write or any exception.
        /// </summary>
        [WebMethod(Description = "确认门诊诊间缴费")]
        public string BillAccountMz(string strXML)
        {
            // Everything below runs inside this try. Decryption failures, XML errors, indexing
            // into an empty DataTable and parse errors all end in the catch at the bottom, which
            // still returns an encrypted returncode 0 reply.
            try
            {
                // The entry timestamp is logged before decryption, so a call whose payload cannot
                // be decrypted still leaves a trace.
                AddLog.AddTxt(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    "方法进入BillAccountMz", "Log");
                // The decrypted plaintext replaces the parameter, so every later use of strXML,
                // including the log line below, sees the clear XML.
                strXML = AESHelper.AesJieMi(strXML, strKey);
                //再调用账户缴费方法
                ToXML request = new ToXML();
                // Loads the decrypted text into request. All of the GetFirstValue and GetNodes
                // paths below read from this document.
                request.CreatXml(strXML);
                // The lazy .*? pattern with Singleline masks each password element separately,
                // even if its content spans lines. For example, <password>abc</password> is logged
                // as <password>******</password> while the rest of the request is kept.
                AddLog.AddTxt(Regex.Replace(strXML.ToString(), "<password>.*?</password>", "<password>******</password>", RegexOptions.Singleline), "参数", "BillAccountMz");
                // requestid and password are compared with strID and strPassWord at the check
                // below before any database work is done.
                string requestId = request.GetFirstValue("request/invoker/requestid");                 //Requestid
                string password = request.GetFirstValue("request/invoker/password");                 //password
                // The card number is passed through EscapeSqlLiteral because it is concatenated
                // inside quoted literals in many of the queries and updates below.
                string patientId = EscapeSqlLiteral(request.GetFirstValue("request/requestdata/patientid"));   //卡号
                string visited = request.GetFirstValue("request/requestdata/visited");
                // GetNodes stores its result in request.objNodes, which the next line reads, so
                // the two calls must stay in this order.
                request.GetNodes("request/requestdata/prescriptions/prescriptionrow");
                XmlNodeList list = request.objNodes;
                // cfh collects every prescription row's value as a quoted list for SQL IN (...)
                // clauses. Two rows holding 101 and 102 give '101','102'.
                string cfh = "";
                for (int i = 0; i < list.Count; i++)
                {
                    // The value is taken from the text under the row's first child. The first row
                    // adds no leading comma, and later rows prepend one.
                    XmlNode node1 = list.Item(i);
                    // A row whose first child or text node is missing throws here and is silently
                    // skipped by the empty catch, so it adds nothing to cfh.
                    try
                    {
                        if (cfh.Equals(""))
                            cfh = cfh + "'" + EscapeSqlLiteral(node1.FirstChild.FirstChild.Value.ToString()) + "'";
                        else
                            cfh = cfh + ",'" + EscapeSqlLiteral(node1.FirstChild.FirstChild.Value.ToString()) + "'";

                    }
                    catch (Exception) { }
                }
                // paytype is read here and used at the payment insert, where "2" and every other
                // value map to different MONEY_TYPE texts.
                string paytotal = request.GetFirstValue("request/requestdata/totalamount");                 //费用
                string paytype = request.GetFirstValue("request/requestdata/paytype");


                // Both checks use exact, case-sensitive string equality, and a mismatch on either
                // one rejects the call.
                if (!requestId.Equals(strID)
                    ||
                    !password.Equals(strPassWord))
                {
                    // Rejection reply: a returnresult with returncode 0 and an errormsg, placed
                    // under response. It is logged and returned encrypted before any database
                    // access.
                    ToXML objXML = new ToXML();
                    objXML.CreatXml();

                    XmlElement returnresult = objXML.CreateNode("returnresult", null);

                    XmlElement returncode = objXML.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);

                    XmlElement errormsg = objXML.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult.AppendChild(errormsg);

                    objXML.SetNodeValue("response", returnresult);

                    strRetXml = objXML.GetXmlString();
                    AddLog.AddTxt(strRetXml.ToString(), "方法未进入", "BillAccountMz");
                    return AESHelper.AesJiaMi(strRetXml, strKey);
                }
                // cfh is empty when the request had no prescription rows or none of them yielded a
                // value. In that case no query may run, because the IN (...) clauses below would
                // be empty.
                if (cfh == null || cfh.Equals(""))
                {
                    ToXML objXML = new ToXML();
                    objXML.CreatXml();

                    XmlElement returnresult = objXML.CreateNode("returnresult", null);

                    XmlElement returncode = objXML.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);

                    XmlElement errormsg = objXML.CreateNode("errormsg", "参数处方号未传递，不允许结算！");
                    returnresult.AppendChild(errormsg);

                    objXML.SetNodeValue("response", returnresult);

                    strRetXml = objXML.GetXmlString();
                    AddLog.AddTxt(strRetXml.ToString(), "方法未进入", "BillAccountMz");
                    return AESHelper.AesJiaMi(strRetXml, strKey);
                }
                AddLog.AddTxt(cfh.ToString(), "处方号为：", "BillAccountMz");

                //1、查询病人基本信息
                string BaseSql = "select * from pat_master_index where patient_id='" + patientId + "'";
                // Patient row for the card number. Later code reads baseDT.Rows[0] without
                // checking it, so an unknown patient throws there and reaches the catch.
                DataTable baseDT = null;
                baseDT = ToOracle.ExecuteSqlToDT(BaseSql);

                #region 2：查询处方号对应的明细信息
                // Union of unpaid drug lines from outp_presc_t (ttt '1') and unpaid treatment
                // lines from outp_treat_rec_t (ttt '0'), each left-joined to outp_orders_costs.
                // Results are limited to the serials in cfh, to visits of this patient and to
                // charge_indicator '0'. Column names come from the first branch, so for treatment
                // rows drug_code and drug_name hold b.item_code and b.item_name. The b.* columns
                // supply costs, charges, amount, units, order_class, order_sub_no, performed_by
                // and the ordering doctor and department used later.
                string SQLStr = " select  a.dosage||';'||a.dosage_units||';'||a.administration||';'||a.frequency as pj,a.order_no,a.drug_code tc_item_code,a.drug_name tc_item_name,b.class_on_rcpt,a.REPETITION,a.abidance,a.dosage,a.dosage_units,a.visit_date,a.visit_no,a.serial_no,0,\r\n                                    a.item_no,a.item_class,a.drug_code,a.drug_name,a.drug_spec,\r\n                                    a.units units1,a.presc_no as presc_no,'' as ADMINISTRATION,a.FREQUENCY as FREQUENCY,b.*,'1' ttt\r\n                                     from outp_presc_t a  left  join outp_orders_costs b\r\n                                    on  (a.visit_no=b.visit_no and \r\n                                    a.serial_no=b.serial_no and \r\n                                    a.visit_date=b.visit_date and \r\n                                    a.drug_code = b.item_code)\r\n                                    where  a.serial_no  in (" + cfh + ")  and (b.visit_date,a.visit_no) in (select visit_date,visit_no from clinic_master where patient_id = '" + patientId + "')  and a.charge_indicator='0'\r\n      union all\r\n                                     select '' pj,a.item_no order_no,a.item_code tc_item_code,a.item_name tc_item_name,b.class_on_rcpt,0 as REPETITION,0 as abidance,0 as dosage,'' as dosage_units,a.visit_date,a.visit_no,a.serial_no,0,\r\n                                    a.item_no,a.item_class,\r\n                                    b.item_code,\r\n                                    b.item_name,\r\n                                    a.item_spec,\r\n                                    a.units units1,0 as presc_no,'' as ADMINISTRATION,a.FREQUENCY as FREQUENCY,b.*,'0' ttt\r\n                                     from   outp_treat_rec_t a left  join outp_orders_costs b\r\n                                    on(a.visit_no = b.visit_no and\r\n                                    a.serial_no = b.serial_no and\r\n                                    a.visit_date = b.visit_date and  a.item_no = b.order_no)\r\n                                    where  a.serial_no  in (" + cfh + ") and   (b.visit_date,a.visit_no) in (select visit_date,visit_no from clinic_master where patient_id = '" + patientId + "') and a.charge_indicator='0' ";

                // Sorting by serial_no makes all rows of one serial contiguous. The grouping loop
                // that writes outp_order_desc and numbers bill items depends on this.
                DataTable unpaidItemsDT = ToOracle.ExecuteSqlToDT(SQLStr);
                unpaidItemsDT.DefaultView.Sort = "serial_no ASC";
                // ToTable copies the rows in view order; only after this does Rows[i] follow the
                // sort.
                unpaidItemsDT = unpaidItemsDT.DefaultView.ToTable();
                // No rows means the serials are already charged, belong to another patient or do
                // not exist. The caller gets returncode 0, and nothing is written.
                if (unpaidItemsDT == null ||
                 unpaidItemsDT.Rows.Count <= 0)
                {
                    ToXML objXML = new ToXML();
                    objXML.CreatXml();

                    XmlElement returnresult = objXML.CreateNode("returnresult", null);

                    XmlElement returncode = objXML.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);

                    XmlElement errormsg = objXML.CreateNode("errormsg", "根据处方参数未查询到相应未缴费记录！请确认是否已经交费再次查询");
                    returnresult.AppendChild(errormsg);

                    objXML.SetNodeValue("response", returnresult);

                    strRetXml = objXML.GetXmlString();
                    AddLog.AddTxt(strRetXml.ToString(), "返回数据", "BillAccountMz");
                    return AESHelper.AesJiaMi(strRetXml, strKey);
                }
                #endregion
                //3、获取RamnuDt
                string RamnuStr;
                // Builds the receipt number from today's date as yyyymmdd followed by the next
                // value of outpbill.sq_rcpt_number padded to six digits. to_char with a numeric
                // mask adds a leading sign space, which trim removes, so sequence value 42 gives
                // the eight date digits followed by 000042.
                RamnuStr = "select  to_char(sysdate,'yyyymmdd')||trim(to_char(outpbill.sq_rcpt_number.nextval,'000000'))　as rmnu  from dual";
                DataTable RamnuDt = null;
                // The receipt number is read once and reused for every row written below. This
                // keeps the master, dispensing, order, bill item and payment rows on the same
                // RCPT_NO.
                RamnuDt = ToOracle.ExecuteSqlToDT(RamnuStr);
                //4、查询maxvisitInfo
                string maxvisitInfoStr;
                // Visits are sorted newest first, so Rows[0] is the latest visit. Its
                // REGISTERING_DATE and VISIT_NO fill VISIT_DATE and CLINIC_NO in the receipt and
                // order rows.
                maxvisitInfoStr = "select * from  clinic_master  where patient_id='" + patientId + "'　ORDER BY VISIT_DATE DESC ";
                DataTable maxvisitInfoDt = null;
                maxvisitInfoDt = ToOracle.ExecuteSqlToDT(maxvisitInfoStr);
                #region 处方费用共计　
                // One row per unpaid drug serial, with summed costs, charges and REPETITION. max()
                // picks a single value for the header fields. Treatment lines are not included, so
                // only drug serials get a dispensing master row.
                string chuFangFeiStr = @" select max(a.presc_no) presc_no,max(a.visit_date) visit_date,max(a.visit_no) visit_no,
                                sum(a.REPETITION) REPETITION,max(ordered_by_doctor) ordered_by_doctor,
                                max(ordered_by_dept) ordered_by_dept,max(a.dispensary) dispensary ,
                                    a.serial_no,sum(costs) costs,sum(charges) charges
                                     from outp_presc_t a  left  join outp_orders_costs b
                                    on  (a.visit_no=b.visit_no and 
                                    a.serial_no=b.serial_no and 
                                    a.visit_date=b.visit_date and 
                                    a.drug_code = b.item_code)
                                    where  a.serial_no  in (" + cfh + ") and a.charge_indicator='0'  group by a.serial_no";
                DataTable chuFangFeiDT = null;
                chuFangFeiDT = ToOracle.ExecuteSqlToDT(chuFangFeiStr);
                #endregion
                #region MyRegion 药品明细
                String YPmxStr = "";
                // Same rows as the drug branch of the union, but it also selects FIRM_ID. One row
                // per drug line feeds DRUG_PRESC_DETAIL_TEMP.
                YPmxStr = "select  a.dosage||';'||a.dosage_units||';'||a.administration||';'||a.frequency as pj,a.order_no,a.drug_code tc_item_code,a.drug_name tc_item_name,b.class_on_rcpt,a.REPETITION,a.abidance,a.dosage,a.dosage_units,a.visit_date,a.visit_no,a.serial_no,0,\r\n                                    a.item_no,a.item_class,a.drug_code,a.drug_name,a.drug_spec,a.FIRM_ID,\r\n                                    a.units,a.presc_no as presc_no,'' as ADMINISTRATION,a.FREQUENCY as FREQUENCY,b.*\r\n                                     from outp_presc_t a  left  join outp_orders_costs b\r\n                                    on  (a.visit_no=b.visit_no and \r\n                                    a.serial_no=b.serial_no and \r\n                                    a.visit_date=b.visit_date and \r\n                                    a.drug_code = b.item_code)\r\n                                    where  a.serial_no  in (" + cfh + ")  and (b.visit_date,a.visit_no) in (select visit_date,visit_no from clinic_master where patient_id = '" + patientId + "')  and a.charge_indicator='0'";

                DataTable ypmxDT = null;
                ypmxDT = ToOracle.ExecuteSqlToDT(YPmxStr);
                #endregion
                AddLog.AddTxt(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "执行查询", "BillAccountMz");
                //8、开始执行
                List<string> SQLlist = new List<string>();
                //门诊结算表
                ToOraclSql tmpsql = new ToOraclSql();
                // Receipt master row. Its totals come from GetJSJE over the COSTS and CHARGES
                // columns of unpaidItemsDT, so they cover both drug and treatment lines.
                tmpsql.SetTableName("OUTP_RCPT_MASTER");
                tmpsql.SetInsert("RCPT_NO", RamnuDt.Rows[0]["rmnu"].ToString(), "0");
                tmpsql.SetInsert("PATIENT_ID", baseDT.Rows[0]["patient_id"].ToString(), "0");
                tmpsql.SetInsert("NAME", baseDT.Rows[0]["name"].ToString(), "0");
                tmpsql.SetInsert("IDENTITY", baseDT.Rows[0]["identity"].ToString(), "0");
                tmpsql.SetInsert("CHARGE_TYPE", baseDT.Rows[0]["charge_type"].ToString(), "0");
                // The date text read from the DataTable is converted back by to_date with the
                // yyyy/mm/dd hh24:mi:ss mask, so the process date format has to produce that
                // shape. The third argument is "2" wherever the value is a to_date expression.
                tmpsql.SetInsert("VISIT_DATE", "to_date('" + maxvisitInfoDt.Rows[0]["REGISTERING_DATE"].ToString() + "','yyyy/mm/dd hh24:mi:ss')", "2");
                tmpsql.SetInsert("TOTAL_COSTS", GetJSJE(unpaidItemsDT, "COSTS"), "0");
                tmpsql.SetInsert("TOTAL_CHARGES", GetJSJE(unpaidItemsDT, "CHARGES"), "0");
                // The phonetic name is generated from the patient name through Spell.GetSpell and
                // uppercased. The dispensing rows below instead copy NAME_PHONETIC from the
                // patient table.
                tmpsql.SetInsert("NAME_PHONETIC", Spell.GetSpell(baseDT.Rows[0]["name"].ToString()).ToUpper(), "0");
                tmpsql.SetInsert("INSUR_FLAG", "0", "0");
                tmpsql.SetInsert("CHARGE_INDICATOR", "1", "0");
                tmpsql.SetInsert("OPERATOR_NO", "9328", "1");
                SQLlist.Add(tmpsql.GetInsert());
                //执行收费信息记录表
                if (chuFangFeiDT != null &&
                    chuFangFeiDT.Rows.Count > 0)
                {
                    // One drug_presc_master_temp row per drug serial from chuFangFeiDT, stamped
                    // with the current time.
                    for (int i = 0; i < chuFangFeiDT.Rows.Count; i++)
                    {
                        DataRow tmprow = chuFangFeiDT.Rows[i];
                        tmpsql = new ToOraclSql();
                        tmpsql.SetTableName("drug_presc_master_temp");
                        // The .NET format yyyy/MM/dd HH:mm:ss matches the Oracle mask yyyy/mm/dd
                        // hh24:mi:ss in the same expression, so the two must change together.
                        tmpsql.SetInsert("presc_date", "to_date('" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "','yyyy/mm/dd hh24:mi:ss')", "2");
                        tmpsql.SetInsert("presc_no", tmprow["presc_no"].ToString(), "0");
                        tmpsql.SetInsert("dispensary", tmprow["dispensary"].ToString(), "0");

                        tmpsql.SetInsert("PATIENT_ID", baseDT.Rows[0]["PATIENT_ID"].ToString(), "0");
                        tmpsql.SetInsert("NAME", baseDT.Rows[0]["NAME"].ToString(), "0");
                        tmpsql.SetInsert("NAME_PHONETIC", baseDT.Rows[0]["NAME_PHONETIC"].ToString(), "0");
                        tmpsql.SetInsert("IDENTITY", baseDT.Rows[0]["IDENTITY"].ToString(), "0");
                        tmpsql.SetInsert("CHARGE_TYPE", baseDT.Rows[0]["CHARGE_TYPE"].ToString(), "0");
                        tmpsql.SetInsert("PRESC_TYPE", "0", "0");
                        tmpsql.SetInsert("PRESC_ATTR", "门诊处方", "0");
                        tmpsql.SetInsert("PRESC_SOURCE", "0", "0");
                        tmpsql.SetInsert("REPETITION", "1", "0");
                        tmpsql.SetInsert("COSTS", tmprow["COSTS"].ToString(), "0");
                        tmpsql.SetInsert("PAYMENTS", tmprow["CHARGES"].ToString(), "0");
                        tmpsql.SetInsert("ORDERED_BY", tmprow["ordered_by_dept"].ToString(), "0");
                        // The doctor is looked up in STAFF_DICT by name, and only the first
                        // matching row is used. With no match, the three doctor columns are
                        // written as empty strings.
                        string ysHftSql = "select* from STAFF_DICT where name = '" + EscapeSqlLiteral(tmprow["ordered_by_doctor"].ToString()) + "'";
                        DataTable tsDt = null;
                        tsDt = ToOracle.ExecuteSqlToDT(ysHftSql);
                        if (tsDt != null && tsDt.Rows.Count > 0)
                        {
                            tmpsql.SetInsert("PRESCRIBED_BY", tsDt.Rows[0]["USER_NAME"].ToString(), "0");
                            tmpsql.SetInsert("ENTERED_BY", tsDt.Rows[0]["NAME"].ToString(), "0");
                            tmpsql.SetInsert("DOCTOR_USER", tsDt.Rows[0]["USER_NAME"].ToString(), "0");
                        }
                        else
                        {
                            tmpsql.SetInsert("PRESCRIBED_BY", "", "0");
                            tmpsql.SetInsert("ENTERED_BY", "", "0");
                            tmpsql.SetInsert("DOCTOR_USER", "", "0");
                        }
                        tmpsql.SetInsert("RCPT_NO", RamnuDt.Rows[0]["rmnu"].ToString(), "0");
                        tmpsql.SetInsert("COUNT_PER_REPETITION", tmprow["REPETITION"].ToString(), "0");
                        // CLINIC_NO is the serial's visit date formatted as eight digits followed
                        // by its visit_no. Visit 12 therefore gives the date digits followed by
                        // 12.
                        tmpsql.SetInsert("CLINIC_NO", DateTime.Parse(tmprow["visit_date"].ToString()).ToString("yyyyMMdd") + tmprow["visit_no"].ToString(), "0");
                        tmpsql.SetInsert("IS_SEND", "", "0");
                        tmpsql.SetInsert("SEND_WIN_NO", "", "1");
                        SQLlist.Add(tmpsql.GetInsert());
                    }
                }

                //5、新增药品明细
                if (ypmxDT != null &&
                    ypmxDT.Rows.Count > 0)
                {
                    // One DRUG_PRESC_DETAIL_TEMP row per drug line. Quantities, costs and charges
                    // come from the joined outp_orders_costs columns.
                    for (int i = 0; i < ypmxDT.Rows.Count; i++)
                    {

                        DataRow tmprow = ypmxDT.Rows[i];
                        tmpsql = new ToOraclSql();
                        tmpsql.SetTableName("DRUG_PRESC_DETAIL_TEMP");
                        // This timestamp uses dashes, and its Oracle mask uses dashes as well. The
                        // format string and mask must change together.
                        tmpsql.SetInsert("PRESC_DATE", "TO_DATE('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', 'yyyy-mm-dd hh24:mi:ss')", "2");
                        tmpsql.SetInsert("PRESC_NO", tmprow["PRESC_NO"].ToString(), "0");
                        tmpsql.SetInsert("ITEM_NO", tmprow["ITEM_NO"].ToString(), "0");
                        tmpsql.SetInsert("DRUG_CODE", tmprow["DRUG_CODE"].ToString(), "0");
                        tmpsql.SetInsert("DRUG_SPEC", tmprow["DRUG_SPEC"].ToString(), "0");
                        tmpsql.SetInsert("DRUG_NAME", tmprow["DRUG_NAME"].ToString(), "0");
                        tmpsql.SetInsert("FIRM_ID", tmprow["FIRM_ID"].ToString(), "0");
                        tmpsql.SetInsert("PACKAGE_SPEC", tmprow["DRUG_SPEC"].ToString(), "0");
                        tmpsql.SetInsert("PACKAGE_UNITS", tmprow["units"].ToString(), "0");
                        // QUANTITY is the AMOUNT column from outp_orders_costs, not a column of
                        // outp_presc_t.
                        tmpsql.SetInsert("QUANTITY", tmprow["AMOUNT"].ToString(), "0");
                        tmpsql.SetInsert("COSTS", tmprow["COSTS"].ToString(), "0");
                        tmpsql.SetInsert("PAYMENTS", tmprow["CHARGES"].ToString(), "0");
                        // PJ is dosage;dosage_units;administration;frequency joined with
                        // semicolons, so dosage 0.5 in g, oral, tid is stored as 0.5;g;oral;tid.
                        tmpsql.SetInsert("ADMINISTRATION", tmprow["PJ"].ToString(), "0");
                        tmpsql.SetInsert("ORDER_NO", tmprow["ORDER_NO"].ToString(), "0");
                        tmpsql.SetInsert("ORDER_SUB_NO", tmprow["ORDER_SUB_NO"].ToString(), "0");
                        tmpsql.SetInsert("DOSAGE_EACH", tmprow["DOSAGE"].ToString(), "0");
                        tmpsql.SetInsert("DOSAGE_UNITS", "", "0");
                        tmpsql.SetInsert("FREQUENCY", "", "0");
                        tmpsql.SetInsert("FREQ_DETAIL", "", "0");
                        tmpsql.SetInsert("BATCH_NO", "", "0");
                        tmpsql.SetInsert("FLAG", "", "0");
                        tmpsql.SetInsert("PRESC_PSNO", "0", "0");
                        tmpsql.SetInsert("SKINTEST", "0", "0");

                        tmpsql.SetInsert("PURCHASE_PRICE_AMT", "", "0");
                        tmpsql.SetInsert("DIAG_DESC", "", "0");
                        tmpsql.SetInsert("SKIN_FLAG", "", "0");
                        tmpsql.SetInsert("ROUND_AMT", "0.0000", "0");
                        tmpsql.SetInsert("YJ_FLAG", "", "0");
                        tmpsql.SetInsert("YJ_DT_IMPBACK", "", "1");

                        SQLlist.Add(tmpsql.GetInsert());
                    }


                }

                //6、查询项目表
                decimal sumzje = 0;
                // Grouping state for the loop below. lastSerialNo marks the current serial,
                // item_no numbers bill items within it, and visit_noStr holds the VISIT_NO value
                // shared by the serial's order row and bill items. sumzje accumulates charges
                // across all rows.
                string lastSerialNo = "";
                int item_no = 0;
                string visit_noStr = string.Empty;
                int visitIndicator = 0;
                #region 门诊医嘱「DRUG_PRESC_DETAIL_TEMP」药品细节表「OUTP_ORDER_DESC
                for (int i = 0; i < unpaidItemsDT.Rows.Count; i++)
                {
                    DataTable visitNoDt = null;
                    // Because rows are sorted by serial_no, serials S1, S1, S2 give item_no 1, 2,
                    // 1 and draw two VISIT_NO values. The first row always takes the else branch,
                    // because lastSerialNo starts empty.
                    if (lastSerialNo == unpaidItemsDT.Rows[i]["serial_no"].ToString() && lastSerialNo != string.Empty)
                    {
                        item_no++;
                    }
                    else
                    {
                        item_no = 1;
                        lastSerialNo = unpaidItemsDT.Rows[i]["serial_no"].ToString();
                        // A fresh VISIT_NO sequence value per serial group is used both for the
                        // outp_order_desc row and for every outp_bill_items row of that group.
                        String isViSql = "SELECT VISIT_NO.NEXTVAL FROM   DUAL";
                        visitNoDt = ToOracle.ExecuteSqlToDT(isViSql);
                        visit_noStr = visitNoDt.Rows[0]["NEXTVAL"].ToString();

                        // TTT is the literal column of the union, '1' for drug rows and '0' for
                        // treatment rows. It sets PRESC_INDICATOR, and PRESC_ATTR is filled only
                        // when the indicator is 1.
                        if (unpaidItemsDT.Rows[i]["TTT"].ToString() == "1")
                        {
                            visitIndicator = 1;
                        }
                        else
                        {
                            visitIndicator = 0;
                        }
                        // One outp_order_desc row per serial group, tied to the receipt. Its
                        // VISIT_DATE and CLINIC_NO come from the latest visit rather than from the
                        // row's own visit.
                        ToOraclSql dayInsert = new ToOraclSql();
                        dayInsert.SetTableName("outp_order_desc");
                        dayInsert.SetInsert("VISIT_DATE", "TO_DATE('" + maxvisitInfoDt.Rows[0]["REGISTERING_DATE"].ToString() + "','yyyy/mm/dd hh24:mi:ss')", "2");
                        dayInsert.SetInsert("VISIT_NO", visit_noStr, "0");
                        dayInsert.SetInsert("PATIENT_ID", baseDT.Rows[0]["patient_id"].ToString(), "0");
                        dayInsert.SetInsert("PRESC_INDICATOR", visitIndicator.ToString(), "0");

                        dayInsert.SetInsert("PRESC_ATTR", visitIndicator == 1 ? "门诊处方" : "", "0");

                        dayInsert.SetInsert("ORDERED_BY_DEPT", unpaidItemsDT.Rows[i]["ORDERED_BY_DEPT"].ToString(), "0");
                        dayInsert.SetInsert("ORDERED_BY_DOCTOR", unpaidItemsDT.Rows[i]["ORDERED_BY_DOCTOR"].ToString(), "0");
                        dayInsert.SetInsert("RCPT_NO", RamnuDt.Rows[0]["rmnu"].ToString(), "0");
                        dayInsert.SetInsert("CLINIC_NO", DateTime.Parse(maxvisitInfoDt.Rows[0]["REGISTERING_DATE"].ToString()).ToString("yyyyMMdd") + maxvisitInfoDt.Rows[0]["VISIT_NO"].ToString(), "1");
                        SQLlist.Add(dayInsert.GetInsert());
                    }

                    // One outp_bill_items row for every unpaid row, drug or treatment, stamped
                    // with the current time and the group's visit_noStr and item_no.
                    DataRow mdrow = unpaidItemsDT.Rows[i];
                    tmpsql = new ToOraclSql();
                    tmpsql.SetTableName("outp_bill_items");
                    tmpsql.SetInsert("visit_date", "to_date('" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "','yyyy/mm/dd hh24:mi:ss')", "2");
                    tmpsql.SetInsert("visit_no", visit_noStr, "0");
                    tmpsql.SetInsert("rcpt_no", RamnuDt.Rows[0]["rmnu"].ToString(), "0");
                    tmpsql.SetInsert("item_no", item_no.ToString(), "0");
                    tmpsql.SetInsert("item_class", mdrow["item_class"].ToString(), "0");
                    tmpsql.SetInsert("item_code", mdrow["drug_code"].ToString(), "0");
                    tmpsql.SetInsert("item_name", mdrow["drug_name"].ToString(), "0");
                    tmpsql.SetInsert("item_spec", mdrow["item_spec"].ToString(), "0");

                    tmpsql.SetInsert("amount", mdrow["amount"].ToString(), "0");
                    tmpsql.SetInsert("units", mdrow["units"].ToString(), "0");
                    tmpsql.SetInsert("performed_by", mdrow["performed_by"].ToString(), "0");
                    tmpsql.SetInsert("costs", mdrow["costs"].ToString(), "0");
                    tmpsql.SetInsert("charges", mdrow["charges"].ToString(), "0");
                    tmpsql.SetInsert("flag", "0", "0");
                    tmpsql.SetInsert("repetition", "1", "0");
                    // Looks up the price list entry in effect now: START_DATE not in the future,
                    // and STOP_DATE either null or not yet passed. It must match item code, spec
                    // and units, and the first match supplies the receipt, reckoning and subject
                    // classes.
                    string ppsql = " SELECT  * FROM    PRICE_LIST  where (sysdate <= STOP_DATE Or STOP_DATE Is null) and SYSDATE >= START_DATE " +
                        string.Format("  and item_code='{0}' and item_spec='{1}' and units = '{2}'", EscapeSqlLiteral(mdrow["drug_code"].ToString()), EscapeSqlLiteral(mdrow["item_spec"].ToString()), EscapeSqlLiteral(mdrow["units"].ToString()));
                    DataTable ppDTable = null;
                    ppDTable = ToOracle.ExecuteSqlToDT(ppsql);
                    if (ppDTable != null &&
                        ppDTable.Rows.Count > 0)
                    {
                        tmpsql.SetInsert("class_on_rcpt", ppDTable.Rows[0]["CLASS_ON_OUTP_RCPT"].ToString(), "0");
                        tmpsql.SetInsert("class_on_reckoning", ppDTable.Rows[0]["class_on_reckoning"].ToString(), "0");
                        tmpsql.SetInsert("subj_code", ppDTable.Rows[0]["SUBJ_CODE"].ToString(), "0");
                    }
                    else
                    {
                        // When no price row matches, the three classification columns are left out
                        // of this insert, and the query is logged together with the row count.
                        AddLog.AddTxt(ppsql.ToString(), "从价表获取门诊费别等:" + ppDTable.Rows.Count, "BillAccountMz");
                    }
                    tmpsql.SetInsert("price_quotiety", "1.0000", "0");
                    // sumzje adds every row's charges and later becomes PAYMENT_AMOUNT. An empty
                    // or non-numeric charges value throws FormatException and ends in the catch.
                    sumzje += decimal.Parse(mdrow["charges"].ToString());
                    // Unit price is charges divided by amount, rounded to four places, so 12.50
                    // for amount 5 gives 2.5000. An amount of 0 throws DivideByZeroException,
                    // which is handled by the catch.
                    tmpsql.SetInsert("item_price", (decimal.Parse(mdrow["charges"].ToString()) / decimal.Parse(mdrow["amount"].ToString())).ToString("0.0000"), "0");
                    // order_no on the bill item takes the row's item_no column.
                    tmpsql.SetInsert("order_no", mdrow["item_no"].ToString(), "0");
                    tmpsql.SetInsert("administration", mdrow["pj"].ToString(), "0");
                    tmpsql.SetInsert("data_source", "0", "0");
                    tmpsql.SetInsert("ordered_by_doctor", mdrow["ordered_by_doctor"].ToString(), "0");
                    tmpsql.SetInsert("ordered_by_dept", mdrow["ordered_by_dept"].ToString(), "0");
                    tmpsql.SetInsert("writeoff", "0", "0");
                    tmpsql.SetInsert("clinic_item_name", mdrow["tc_item_name"].ToString(), "0");
                    tmpsql.SetInsert("clinic_item_code", mdrow["tc_item_code"].ToString(), "0");
                    tmpsql.SetInsert("fee", "0.0000", "0");
                    tmpsql.SetInsert("feein", "0.0000", "0");
                    tmpsql.SetInsert("feeout", "0.0000", "0");
                    tmpsql.SetInsert("selfpay2", "0.0000", "0");
                    tmpsql.SetInsert("state", "0", "0");
                    tmpsql.SetInsert("fee_type", "", "1");
                    SQLlist.Add(tmpsql.GetInsert());
                }
                #endregion
                // A single payment row for the whole receipt. PAYMENT_NO is always 1, the amount
                // is sumzje and the refunded amount is 0.00.
                tmpsql = new ToOraclSql();
                tmpsql.SetTableName("OUTP_PAYMENTS_MONEY");
                tmpsql.SetInsert("RCPT_NO", RamnuDt.Rows[0]["rmnu"].ToString(), "0");
                tmpsql.SetInsert("PAYMENT_NO", "1", "0");
                // paytype "2" is written as 支付宝, and every other value, including an empty one, is
                // written as 微信.
                tmpsql.SetInsert("MONEY_TYPE", paytype == "2" ? "支付宝" : "微信", "0");
                tmpsql.SetInsert("PAYMENT_AMOUNT", sumzje.ToString(), "0");
                tmpsql.SetInsert("REFUNDED_AMOUNT", "0.00", "1");
                SQLlist.Add(tmpsql.GetInsert());
                //修改处方表
                for (int i = 0; i < unpaidItemsDT.Rows.Count; i++)
                {
                    DataRow tmprow = unpaidItemsDT.Rows[i];
                    // Rows whose presc_no reads as empty (null in the query) are skipped.
                    // Treatment rows carry the literal 0 from the union, so they also produce an
                    // update here, keyed by serial_no, presc_no and item_no.
                    if (tmprow["presc_no"].ToString().Length > 0)
                    {
                        tmpsql = new ToOraclSql();
                        tmpsql.SetTableName("outp_presc_t");
                        tmpsql.SetUpdate("charge_indicator", "1", "1");
                        tmpsql.SetWhere("serial_no", tmprow["serial_no"].ToString(), "=", "0");
                        tmpsql.SetWhere("presc_no", tmprow["presc_no"].ToString(), "=", "0");
                        tmpsql.SetWhere("item_no", tmprow["item_no"].ToString(), "=", "1");
                        SQLlist.Add(tmpsql.GetUpdate());
                    }
                }

                //修改非药品已收费
                for (int i = 0; i < unpaidItemsDT.Rows.Count; i++)
                {
                    DataRow tmprow = unpaidItemsDT.Rows[i];
                    // Rows with ITEM_CLASS A or B get no statement. Every other class marks its
                    // outp_treat_rec_t line as charged by serial_no and item_no.
                    if (tmprow["ITEM_CLASS"].ToString().Equals("A") || tmprow["ITEM_CLASS"].ToString().Equals("B"))
                    {

                    }
                    else
                    {
                        tmpsql = new ToOraclSql();
                        tmpsql.SetTableName("outp_treat_rec_t");
                        tmpsql.SetUpdate("charge_indicator", "1", "1");
                        tmpsql.SetWhere("serial_no", tmprow["serial_no"].ToString(), "=", "0");
                        tmpsql.SetWhere("item_no", tmprow["item_no"].ToString(), "=", "1");
                        SQLlist.Add(tmpsql.GetUpdate());
                    }
                }

                //修改项目表已收费
                for (int i = 0; i < unpaidItemsDT.Rows.Count; i++)
                {
                    // Every unpaid row marks its outp_orders_costs line as charged. The row is
                    // matched on all five key columns, read from the joined b.* values.
                    DataRow tmprow = unpaidItemsDT.Rows[i];
                    tmpsql = new ToOraclSql();
                    tmpsql.SetTableName("outp_orders_costs");
                    tmpsql.SetUpdate("charge_indicator", "1", "1");
                    tmpsql.SetWhere("serial_no", tmprow["serial_no"].ToString(), "=", "0");
                    tmpsql.SetWhere("order_class", tmprow["order_class"].ToString(), "=", "0");
                    tmpsql.SetWhere("order_no", tmprow["order_no"].ToString(), "=", "0");
                    tmpsql.SetWhere("order_sub_no", tmprow["order_sub_no"].ToString(), "=", "0");
                    tmpsql.SetWhere("item_no", tmprow["item_no"].ToString(), "=", "1");
                    SQLlist.Add(tmpsql.GetUpdate());
                }

                //更改检查收费标致位
                string checkSql = "select a.appoint_no,sum(b.costs) costs,sum(b.charges) charges\r\n                                     from   outp_treat_rec_t a left  join outp_orders_costs b\r\n                                    on(a.visit_no = b.visit_no and\r\n                                    a.serial_no = b.serial_no and\r\n                                    a.visit_date = b.visit_date)\r\n                                    where  b.patient_id = '" + patientId + "' and a.serial_no in (" + cfh + ") and b.visit_date = (select max(visit_date) from clinic_master where patient_id = '" + patientId + "')\r\n                        and a.visit_no = (select max(visit_no) from clinic_master where visit_date = (select max(visit_date)\r\n                         from clinic_master where patient_id = '" + patientId + "')\r\n                        and patient_id = '" + patientId + "') group by a.appoint_no ";
                DataTable checkDT = null;
                // One row per appoint_no, and the two loops below each issue one update per row.
                checkDT = ToOracle.ExecuteSqlToDT(checkSql);
                //修改检验信息表
                for (int i = 0; i < checkDT.Rows.Count; i++)
                {
                    // Flags the exam items of each appointment as billed.
                    DataRow tmprow = checkDT.Rows[i];
                    tmpsql = new ToOraclSql();
                    tmpsql.SetTableName("EXAM_ITEMS");
                    tmpsql.SetUpdate("BILLING_INDICATOR", "1", "1");
                    tmpsql.SetWhere("EXAM_NO", tmprow["appoint_no"].ToString(), "=", "1");
                    SQLlist.Add(tmpsql.GetUpdate());
                }
                //修改检验申请表
                for (int i = 0; i < checkDT.Rows.Count; i++)
                {
                    // Writes the summed costs and charges onto the appointment and flags it as
                    // billed, using the same appoint_no as the loop above.
                    DataRow tmprow = checkDT.Rows[i];
                    tmpsql = new ToOraclSql();
                    tmpsql.SetTableName("exam_appoints");
                    tmpsql.SetUpdate("costs", tmprow["costs"].ToString(), "0");
                    tmpsql.SetUpdate("charges", tmprow["charges"].ToString(), "0");
                    tmpsql.SetUpdate("BILLING_INDICATOR", "1", "1");
                    tmpsql.SetWhere("EXAM_NO", tmprow["appoint_no"].ToString(), "=", "1");
                    SQLlist.Add(tmpsql.GetUpdate());
                }

                //本次缴费的检查检验申请号
                string paidAppoints = "(select appoint_no from outp_treat_rec_t where serial_no in (" + cfh + "))";
                //修改验血信息标志
                tmpsql = new ToOraclSql();
                // Flags the patient's lab test masters whose test_no appears among the paid
                // serials' appoint_no values.
                tmpsql.SetTableName("lab_test_master");
                tmpsql.SetUpdate("billing_indicator", "1", "3");
                tmpsql.SetWhere("patient_id", patientId, "=", "0");
                tmpsql.SetWhere("test_no", paidAppoints, "in", "3");
                SQLlist.Add(tmpsql.GetUpdate());
                tmpsql = new ToOraclSql();
                // Flags the items of the same lab tests. The nested subquery limits them to this
                // patient's masters found by the same appoint_no list.
                tmpsql.SetTableName("lab_test_items");
                tmpsql.SetUpdate("billing_indicator", "1", "3");
                tmpsql.SetWhere("test_no", "(select test_no from lab_test_master  WHERE patient_id = '" + patientId + "' and test_no in " + paidAppoints + ")", "in", "3");
                SQLlist.Add(tmpsql.GetUpdate());
                //修改检验红条表
                tmpsql = new ToOraclSql();
                // Flags appointments of this patient by exam_no through the subquery. Unlike the
                // per-row loops above, this is not limited to the latest visit.
                tmpsql.SetTableName("exam_appoints");
                tmpsql.SetUpdate("billing_indicator", "1", "3");
                tmpsql.SetWhere("patient_id", patientId, "=", "0");
                tmpsql.SetWhere("exam_no", paidAppoints, "in", "3");
                SQLlist.Add(tmpsql.GetUpdate());
                tmpsql = new ToOraclSql();
                // Flags exam items of those appointments through a nested subquery on
                // exam_appoints.
                tmpsql.SetTableName("exam_items");
                tmpsql.SetUpdate("billing_indicator", "1", "3");
                tmpsql.SetWhere("exam_no", "(select  exam_no from  exam_appoints WHERE patient_id = '" + patientId + "' and exam_no in " + paidAppoints + ")", "in", "3");
                SQLlist.Add(tmpsql.GetUpdate());
                //执行写入
                AddLog.AddTxt(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "执行查询并操作", "BillAccountMz");
                // All statements built above go to ExecuteSqlIn in list order in one call. Its
                // integer result alone decides the success or failure reply.
                int returnInt = ToOracle.ExecuteSqlIn(SQLlist);
                // Each generated statement is logged with the returned count as a prefix, whatever
                // the outcome.
                for (int i = 0; i < SQLlist.Count; i++)
                {
                    AddLog.AddTxt(returnInt + "__________" + SQLlist[i], "SQL语句", "BillAccountMz");
                }
                AddLog.AddTxt(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "执行写入", "BillAccountMz");
                //输出开方结果
                ToXML objXMLA = new ToXML();
                objXMLA.CreatXml();
                // Success reply: returncode 1 and a nested returnresult text carrying the count.
                // It is followed by hisinfo, whose pay_id is the receipt number, and both are
                // passed to SetNodeValue under response.
                if (returnInt > 0)
                {
                    XmlElement returnresult = objXMLA.CreateNode("returnresult", null);
                    XmlElement returncode = objXMLA.CreateNode("returncode", "1");
                    returnresult.AppendChild(returncode);
                    XmlElement returnresultMa = objXMLA.CreateNode("returnresult", "成功" + returnInt);
                    returnresult.AppendChild(returnresultMa);

                    objXMLA.SetNodeValue("response", returnresult);

                    XmlElement hisinfo = objXMLA.CreateNode("hisinfo", null);

                    XmlElement pay_id = objXMLA.CreateNode("pay_id", RamnuDt.Rows[0]["rmnu"].ToString());
                    hisinfo.AppendChild(pay_id);

                    objXMLA.SetNodeValue("response", hisinfo);
                }
                else
                {
                    // Failure reply: returncode 0, pay_id 0, and every generated statement added
                    // as an sqlList node under hisinfo.
                    XmlElement returnresult = objXMLA.CreateNode("returnresult", null);
                    XmlElement returncode = objXMLA.CreateNode("returncode", "0");
                    returnresult.AppendChild(returncode);
                    XmlElement returnresultMa = objXMLA.CreateNode("returnresult", "失败(执行写入失败)");
                    returnresult.AppendChild(returnresultMa);

                    objXMLA.SetNodeValue("response", returnresult);

                    XmlElement hisinfo = objXMLA.CreateNode("hisinfo", null);

                    XmlElement pay_id = objXMLA.CreateNode("pay_id", "0");
                    hisinfo.AppendChild(pay_id);
                    for (int z = 0; z < SQLlist.Count; z++)
                    {
                        XmlElement sqlList = objXMLA.CreateNode("sqlList", SQLlist[z]);
                        hisinfo.AppendChild(sqlList);
                    }
                    objXMLA.SetNodeValue("response", hisinfo);
                }
                // The same strRetXml assignment, logging and encryption step ends each branch of
                // the method.
                strRetXml = objXMLA.GetXmlString();

                AddLog.AddTxt(strRetXml.ToString(), "返回数据", "BillAccountMz");
                AddLog.AddTxt(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "跳出方法", "BillAccountMz");
                //再调用加密方法
                return AESHelper.AesJiaMi(strRetXml, strKey);
            }
            catch (Exception ex)
            {
                // The log and the errormsg both use ex.ToString(), which includes the exception
                // type and stack trace.
                AddLog.AddTxt(ex.ToString() + ex.Message.ToString(), "异常 返回数据" + ex.StackTrace, "BillAccountMz");
                ToXML objXML = new ToXML();
                objXML.CreatXml();

                XmlElement returnresult = objXML.CreateNode("returnresult", null);

                XmlElement returncode = objXML.CreateNode("returncode", "0");
                returnresult.AppendChild(returncode);

                XmlElement errormsg = objXML.CreateNode("errormsg", ex.ToString());
                returnresult.AppendChild(errormsg);

                objXML.SetNodeValue("response", returnresult);

                strRetXml = objXML.GetXmlString();
                AddLog.AddTxt(strRetXml, "异常 返回数据", "BillAccountMz");
                return AESHelper.AesJiaMi(strRetXml, strKey);
            }
        }

        #endregion
    }
}
