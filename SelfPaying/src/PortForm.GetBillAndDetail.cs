/*
 * Serves a web method that takes a request string, runs it through AESHelper.AesJieMi with strKey,
 * reads the caller's credentials and the patient identifiers from the XML and, once the
 * credentials match, looks the patient up in pat_master_index. For that patient it collects charge
 * lines with charge_indicator '0' from visits dated today or later, plus diagnoses and the
 * outpatient medical record. From these it builds a response XML with the visit, the diagnoses,
 * prescriptions grouped by serial_no through GetDistinctValues, per-class summaries and totals.
 * Every exit path writes the shared strRetXml field, logs it through AddLog and returns it after
 * AESHelper.AesJiaMi; any exception falls into one catch block that returns an error reply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Xml;
using Oracle.ManagedDataAccess.Client;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {

        /// <summary>
        /// Returns returncode "1" only when a patient is found and at least one matching charge
        /// line exists. A credential mismatch, an unknown patient, no charge lines, or any thrown
        /// exception all give returncode "0" with an errormsg. The two not-found cases still return
        /// a full-shaped datainfo with empty values, so the caller always receives the same element
        /// layout.
        /// </summary>
        [WebMethod(Description ="获取未缴费收费单")]
        public string GetBillAndDetail(string strXML)
        {
            // Holds the AesJiaMi output that every return path hands back to the caller.
            string strXmlEncode;
            // Holds the patient lookup SQL, built in steps below; a non-empty patientid replaces
            // whatever the card number and name produced.
            string strSql;
            try
            {
                // The parameter is overwritten with the AesJieMi result using strKey, so from here
                // on strXML is the XML text that is logged and parsed. If this call throws, the
                // catch block builds the error reply.
                strXML = AESHelper.AesJieMi(strXML, strKey);
                // The non-greedy pattern with Singleline and IgnoreCase masks every password
                // element before the text reaches the log, even when the element spans line
                // breaks. For example, <password>abc</password> is logged as
                // <password>***</password>, while strXML itself keeps the real value for the check
                // below.
                AddLog.AddTxt(Regex.Replace(strXML.ToString(), "<password>.*?</password>", "<password>***</password>", RegexOptions.Singleline | RegexOptions.IgnoreCase), "获取未缴费收费单参数", "GetBillAndDetail");
                // tx holds the parsed request; all reads below go through GetFirstValue with paths
                // under request/invoker and request/requestdata.
                ToXML tx = new ToXML();
               
                tx.CreatXml(strXML);
                string strRequestID = tx.GetFirstValue("request/invoker/requestid");    // 用户名    
                string strRequestPassword = tx.GetFirstValue("request/invoker/password");    // 密码
                string strCardType = tx.GetFirstValue("request/requestdata/cardtype");    // 患者证件类型 //01=身份证、02=护照、03=军官证,05=驾照，06=学生证 CARD_TYPE_DICT
                // idcardnoinfo and strPatientName drive the default lookup; patientid, when
                // non-empty, takes over completely.
                string idcardnoinfo = tx.GetFirstValue("request/requestdata/cardno");    // 患者身份证号
                string patientid = tx.GetFirstValue("request/requestdata/patientid");  // 诊疗卡号
                string strPatientName = tx.GetFirstValue("request/requestdata/name");    // 患者姓名
                string strSex = tx.GetFirstValue("request/requestdata/sex");    // 患者性别 1058 000 未知的性别, 1058 001 男性 , 1058 002 女性 、直接返回值
                string strBirthday = tx.GetFirstValue("request/requestdata/dob");    // 患者生日
                string strMobilePhone = tx.GetFirstValue("request/requestdata/mobile");    // 患者手机号


                // Both values must equal the instance fields strID and strPassWord exactly, using
                // ordinal, case-sensitive string Equals. On a mismatch the method replies before
                // any database query runs.
                if (!strRequestID.Equals(this.strID) || !strRequestPassword.Equals(this.strPassWord))
                {
                    // The rejection reply carries only returnresult with returncode "0" and a
                    // fixed message; no datainfo is added.
                    ToXML tx1 = new ToXML();
                    tx1.CreatXml();
                    XmlElement res = tx1.CreateNode("returnresult");
                    XmlElement ecode1 = tx1.CreateNode("returncode", "0");
                    res.AppendChild(ecode1);

                    XmlElement emsg1 = tx1.CreateNode("errormsg", "访问用户名和密码不一致！");
                    res.AppendChild(emsg1);
                    tx1.SetNodeValue("response", res);
                    // strRetXml is an instance field written on every path of this method before
                    // it is logged and passed through AesJiaMi.
                    this.strRetXml = tx1.GetXmlString();
                    AddLog.AddTxt(tx1.GetXmlString().ToString(), "访问用户名和密码不一致", "GetBillAndDetail");
                    strXmlEncode = AESHelper.AesJiaMi(strRetXml, strKey);
                    return strXmlEncode;
                }
                // An empty or null card number does not mean "any card": the query then matches
                // only patients whose id_no is null.
                if (string.IsNullOrEmpty(idcardnoinfo))
                {
                    strSql = "select * from  pat_master_index where id_no is null ";
                }
                else
                {
                    // Single quotes are doubled so the value stays inside the SQL literal; for
                    // example, O'Neil becomes O''Neil in the statement.
                    strSql = "select * from  pat_master_index where id_no='" + idcardnoinfo.Replace("'", "''") + "' ";
                }

                // The name clause is appended to the id_no clause, so both must match, and an
                // empty name likewise matches only rows with a null name. Ordering by patient_id
                // descending makes the row with the highest patient_id come first, and that row is
                // the one used below. Example: card number X with an empty name gives "where
                // id_no='X' and name is null order by patient_id desc".
                if (string.IsNullOrEmpty(strPatientName))
                {
                    strSql += " and name is null order by patient_id desc";
                }
                else 
                {
                    strSql = strSql + " and name='" + strPatientName.Replace("'", "''") + "' order by patient_id desc";                
                }
                // A non-empty patientid replaces the whole statement built above, so the card
                // number and name are then ignored. This check must stay after the others for that
                // precedence to hold.
                if (patientid != null && patientid.Length > 0)
                {
                    strSql = " select * from  pat_master_index where  patient_id='" + patientid.Replace("'", "''") + "'";
                }
                // 查询诊疗卡号
                DataTable dataTable = ToOracle.ExecuteSqlToDT(strSql);
          
                // Only the first row is used when several patients match. When none match, control
                // goes to the outer else branch, which returns the "no visit information" reply.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    // patient_id is read as text and is the key for the charge and diagnosis
                    // queries below, each of which embeds it with quotes doubled.
                    string patient_id = dataTable.Rows[0]["PATIENT_ID"].ToString();
                  // The union joins drug lines from outp_presc_t and treatment lines from
                  // outp_treat_rec_t to their outp_orders_costs rows. Both halves are limited to
                  // this patient's clinic_master visits dated today or later and to lines with
                  // charge_indicator '0'. Both halves project the same column list, and the
                  // treatment half pads dosage fields with zeros and empty strings. Column names
                  // come from the first select, so a treatment row's b.item_code and b.item_name
                  // are read later as drug_code and drug_name. Today's date is formatted as
                  // yyyy-MM-dd and compared through to_date, so any visit from midnight today
                  // onward qualifies.
                  string sql2 = " select  a.REPETITION,a.abidance,a.dosage,a.dosage_units,a.visit_date,a.visit_no,a.serial_no,0,\r\n                " +
                        "    a.item_no,a.item_class,a.drug_code,a.drug_name,a.drug_spec,\r\n                    " +
                        "a.units,0 as presc_no,a.administration as ADMINISTRATION,a.FREQUENCY as FREQUENCY,b.*\r\n                     " +
                        "from outp_presc_t a  left  join outp_orders_costs b\r\n                    " +
                        "on  (a.visit_no=b.visit_no and \r\n                    " +
                        "a.serial_no=b.serial_no and \r\n                    " +
                        "a.visit_date=b.visit_date and \r\n                    " +
                        "a.drug_code = b.item_code and  a.order_no = b.order_no)\r\n" +
                        " where   (b.visit_date,a.visit_no) in (select visit_date,visit_no from clinic_master where patient_id = '" + patient_id.Replace("'", "''") + "' " +
                        string.Format("and visit_date >=to_date('{0}','yyyy-MM-dd')) ", DateTime.Now.ToString("yyyy-MM-dd")) +
                       "\r\n    and    a.charge_indicator='0'\r\n" +
                       "  union all\r\n                    " +
                       " select 0 as REPETITION,0 as abidance,0 as dosage,'' as dosage_units,a.visit_date,a.visit_no,a.serial_no,0,\r\n                    " +
                       "a.item_no,a.item_class,\r\n                    " +
                       "b.item_code,\r\n                    " +
                       "b.item_name,\r\n                    " +
                       "a.item_spec,\r\n                    " +
                       "a.units,0 as presc_no,'' as ADMINISTRATION,a.FREQUENCY as FREQUENCY,b.*\r\n                    " +
                       " from   outp_treat_rec_t a left  join outp_orders_costs b\r\n                    " +
                       "on(a.visit_no = b.visit_no and\r\n                    " +
                       "a.serial_no = b.serial_no and\r\n                    " +
                       "a.visit_date = b.visit_date and  a.item_no = b.order_no)\r\n" +
                       "" + " where (b.visit_date,a.visit_no) in (select visit_date,visit_no from clinic_master where patient_id = '" + patient_id.Replace("'", "''") + "' " +
                       string.Format("and visit_date >=to_date('{0}','yyyy-MM-dd')) ", DateTime.Now.ToString("yyyy-MM-dd")) +
                       "\r\n    and    a.charge_indicator='0'";


                    /*
                     * itemtype 类型（0药品、1项目、2材料）
                    chargecode 收费项目编码
                    chargename 收费项目名称
                    dosage 药品剂量
                    dosageunit 药品剂量单位
                    chargeprice 单价
                    amount 数量
                    persistDays 持续时间
                    supplycode 用药途径编码
                    supplyname 用药途径名称
                    freqcode 用药频次编码
                    freqname 用药频次名称
                    amountunit 计价单位
                    total 小计（数量*单价）
                    caoyao_fu 草药付数
                    note 处方备注
                     */
                    DataTable dataTable2 = ToOracle.ExecuteSqlToDT(sql2);
                    // Logs the generated charge-line statement with a query-record label.
                    AddLog.AddTxt("dataTable2" + sql2.ToString(), "查询sql记录", "GetBillAndDetail");
                    // An existing patient with no matching charge lines goes to the else branch,
                    // which has its own "no unpaid information" message.
                    if (dataTable2 != null && dataTable2.Rows.Count > 0)
                    {
                        // The success reply first registers returnresult with returncode "1" under
                        // response. It then builds datainfo, which is registered under response at
                        // the end of this branch.
                        ToXML tx2 = new ToXML();
                        tx2.CreatXml();
                        XmlElement res = tx2.CreateNode("returnresult");
                        XmlElement ecode1 = tx2.CreateNode("returncode", "1");
                        res.AppendChild(ecode1);
                        XmlElement emsg1 = tx2.CreateNode("errormsg", "成功");
                        res.AppendChild(emsg1);
                        tx2.SetNodeValue("response", res);

                        // datainfo collects visit, medicalrecord, prescriptions, paysummarys and
                        // payinfo in that order; visit's own children are still being added after
                        // visit has been attached.
                        XmlElement data_info = tx2.CreateNode("datainfo");
                        XmlElement visit = tx2.CreateNode("visit");
                        // visitid carries the patient_id from the lookup, not a visit number.
                        XmlElement visitid = tx2.CreateNode("visitid", patient_id);
                        visit.AppendChild(visitid);

                        // Joins outp_mr to diagnosis_dict by matching diag_desc to diagnosis_name,
                        // for this patient's outp_mr dates from today on. The trailing
                        // "diagnosis_code is not null" sits outside the subquery's parentheses, so
                        // rows whose description has no dictionary match are dropped.
                        string diags = "select * from  outp_mr a left join diagnosis_dict b \r\n                    " +
                             "on(a.diag_desc=b.diagnosis_name)\r\n                       " +
                             "where patient_id='" + patient_id.Replace("'", "''") + "' and  \r\n                    " +
                             "visit_date  in  (select visit_date from  outp_mr   where patient_id='" + patient_id.Replace("'", "''") + "' " +
                               string.Format(" and visit_date >=to_date('{0}','yyyy-MM-dd')) and diagnosis_code is not null", DateTime.Now.ToString("yyyy-MM-dd"));
                        DataTable dataTableIcd = ToOracle.ExecuteSqlToDT(diags);
                        // diags is always created but is attached only when at least one diagnosis
                        // row exists.
                        XmlElement diag_list = tx2.CreateNode("diags");
                        AddLog.AddTxt(diags.ToString(), "查询sql记录", "GetBillAndDetail");
                        // visit and medicalrecord are attached to datainfo only inside this block.
                        // When no diagnosis row is found, neither appears in the reply, and the
                        // visit children appended further down stay outside the output document.
                        if (dataTableIcd != null && dataTableIcd.Rows.Count > 0)
                        {
                            // Each diagnosis row gets a 0-based diagno, so three rows are numbered
                            // 0, 1 and 2; main_flag is "1" and checkflag "0" on every row.
                            for (int i = 0; i < dataTableIcd.Rows.Count; i++)
                            {
                                XmlElement diag_row = tx2.CreateNode("diagrow");
                                XmlElement no1 = tx2.CreateNode("diagno", i.ToString());
                                diag_row.AppendChild(no1);
                                XmlElement icdcode = tx2.CreateNode("icdcode", dataTableIcd.Rows[i]["diagnosis_code"].ToString());
                                diag_row.AppendChild(icdcode);
                                XmlElement icdname = tx2.CreateNode("icdname", dataTableIcd.Rows[i]["diagnosis_name"].ToString());
                                diag_row.AppendChild(icdname);
                                XmlElement main_flag = tx2.CreateNode("main_flag", "1");
                                diag_row.AppendChild(main_flag);
                                XmlElement checkflag = tx2.CreateNode("checkflag", "0");
                                diag_row.AppendChild(checkflag);

                                diag_list.AppendChild(diag_row);
                            }
                            visit.AppendChild(diag_list);
                            data_info.AppendChild(visit);
                            XmlElement med_record = tx2.CreateNode("medicalrecord");
                            // The medical record is taken only from the first diagnosis row. Its
                            // id joins the string form of visit_date and visit_no with an
                            // underscore, so a visit_no of 5 yields "<visit_date text>_5".
                            XmlElement recordno = tx2.CreateNode("id", dataTableIcd.Rows[0]["visit_date"].ToString() + "_" + dataTableIcd.Rows[0]["visit_no"].ToString());
                            med_record.AppendChild(recordno);

                            XmlElement zs = tx2.CreateNode("zs", dataTableIcd.Rows[0]["illness_desc"].ToString());
                            med_record.AppendChild(zs);

                            XmlElement xbs = tx2.CreateNode("xbs", dataTableIcd.Rows[0]["MED_HISTORY"].ToString());
                            med_record.AppendChild(xbs);

                            XmlElement mzzd = tx2.CreateNode("mzzd", dataTableIcd.Rows[0]["DIAG_DESC"].ToString());
                            med_record.AppendChild(mzzd);

                            // ywgms and blcontent are always emitted empty; the other record
                            // fields map one-to-one to columns of the first outp_mr row.
                            XmlElement ywgms = tx2.CreateNode("ywgms", "");
                            med_record.AppendChild(ywgms);

                            XmlElement jws = tx2.CreateNode("jws", dataTableIcd.Rows[0]["ANAMNESIS"].ToString());
                            med_record.AppendChild(jws);

                            XmlElement mzyz = tx2.CreateNode("mzyz", dataTableIcd.Rows[0]["ADVICE"].ToString());
                            med_record.AppendChild(mzyz);

                            XmlElement mzcl = tx2.CreateNode("mzcl", dataTableIcd.Rows[0]["BODY_EXAM"].ToString());
                            med_record.AppendChild(mzcl);

                            XmlElement grs = tx2.CreateNode("grs", dataTableIcd.Rows[0]["INDIVIDUAL"].ToString());
                            med_record.AppendChild(grs);

                            XmlElement blcontent = tx2.CreateNode("blcontent", "");
                            med_record.AppendChild(blcontent);

                            data_info.AppendChild(med_record);

                        }

                        // Prescription rows are built by grouping dataTable2 on serial_no. The
                        // distinct values come from GetDistinctValues, and each group's rows are
                        // fetched again with DataTable.Select.
                        XmlElement pres_list = tx2.CreateNode("prescriptions");
                        //分开的处方表
                        //关键字serial_no
                        // 目前自己手动实现分组的功能
                        Dictionary<string, string> drugs = GetDistinctValues(dataTable2, "serial_no");


                        // These four accumulators span all groups. operator_by is reset for each
                        // group, but visit_date and visit_dept_code keep whatever the last
                        // processed detail row set. After the loop, operator_by holds the doctor
                        // of the last row of the last group, and the visit-level fields below rely
                        // on those final values.
                        string operator_by = "";
                        string visit_date = "";
                        string visit_dept_code = "";
                        decimal total_charges = 0;
                        decimal total_cost = 0;
                        // The serial_no value is used alike as prescriptionid,
                        // prescriptiontypecode and prescriptiontypename; prescriptionStatus is "0"
                        // and the prescription note is empty on every row.
                        foreach (KeyValuePair<string, string> drug in drugs)
                        {
                            XmlElement pres_mc_info_row = tx2.CreateNode("prescriptionrow");
                            XmlElement pres_rec_id = tx2.CreateNode("prescriptionid", drug.Value.ToString());
                            pres_mc_info_row.AppendChild(pres_rec_id);
                            XmlElement presType_code = tx2.CreateNode("prescriptiontypecode", drug.Value.ToString());
                            pres_mc_info_row.AppendChild(presType_code);
                            XmlElement presType_name = tx2.CreateNode("prescriptiontypename", drug.Value.ToString());
                            pres_mc_info_row.AppendChild(presType_name);
                            XmlElement PrescriptionStatus = tx2.CreateNode("prescriptionStatus", "0");
                            pres_mc_info_row.AppendChild(PrescriptionStatus);
                            XmlElement prescription_note = tx2.CreateNode("note", "");
                            pres_mc_info_row.AppendChild(prescription_note);

                            XmlElement pres_mc_charge_details = tx2.CreateNode("details");
                            // Select returns this group's rows in table order; the filter text
                            // embeds the serial_no value as it stands.
                            var tem_list = dataTable2.Select(" serial_no='" + drug.Value.ToString() + "' ");
                            operator_by = "";
                            //amount
                            decimal amount = 0;
                            // itemno restarts at 1 for each prescription, unlike diagno, which
                            // starts at 0.
                            if (tem_list != null && tem_list.Length > 0)
                            {
                                for (int i = 0; i < tem_list.Length; i++)
                                {
                                    XmlElement pres_mc_charge_info_row = tx2.CreateNode("detailrow");
                                    XmlElement ItemNo = tx2.CreateNode("itemno", (i + 1).ToString());
                                    pres_mc_charge_info_row.AppendChild(ItemNo);

                                    if (tem_list[i]["item_class"].ToString().Equals("A") || tem_list[i]["item_class"].ToString().Equals("B"))
                                    {
                                        XmlElement itemtype = tx2.CreateNode("itemtype", "0");
                                        pres_mc_charge_info_row.AppendChild(itemtype);
                                    }
                                    else if (tem_list[i]["item_class"].ToString().Equals("I"))
                                    {
                                        XmlElement itemtype = tx2.CreateNode("itemtype", "2");
                                        pres_mc_charge_info_row.AppendChild(itemtype);
                                    }
                                    else
                                    {
                                        XmlElement itemtype = tx2.CreateNode("itemtype", "1");
                                        pres_mc_charge_info_row.AppendChild(itemtype);
                                    }
                                    // charges feeds the group subtotal, the overall total_charges
                                    // and the per-row total element; COSTS feeds only total_cost.
                                    // Example: two rows with charges 10 and 5.5 and COSTS 8 and
                                    // 5.5 give prescriptionamount 15.5, totalamount 15.5 and a
                                    // payinfo amount of 13.5. A value that decimal.Parse rejects
                                    // throws, and the method ends in the catch block with an error
                                    // reply.
                                    amount += decimal.Parse(tem_list[i]["charges"].ToString());
                                    total_charges += decimal.Parse(tem_list[i]["charges"].ToString());
                                    total_cost += decimal.Parse(tem_list[i]["COSTS"].ToString());

                                    // These three are overwritten on each row, so after the loop
                                    // they hold the values from the last row processed.
                                    operator_by = tem_list[i]["ordered_by_doctor"].ToString();
                                    visit_date = tem_list[i]["visit_date"].ToString();
                                    visit_dept_code = tem_list[i]["ordered_by_dept"].ToString();
                                    // chargecode and charge_name read the first select's column
                                    // names; for treatment rows these hold the cost row's
                                    // item_code and item_name.
                                    XmlElement chargecode = tx2.CreateNode("chargecode", tem_list[i]["drug_code"].ToString());
                                    pres_mc_charge_info_row.AppendChild(chargecode);
                                    XmlElement chargeName = tx2.CreateNode("charge_name", tem_list[i]["drug_name"].ToString());
                                    pres_mc_charge_info_row.AppendChild(chargeName);
                                    XmlElement chargeSpec = tx2.CreateNode("charge_spec", tem_list[i]["drug_spec"].ToString());
                                    pres_mc_charge_info_row.AppendChild(chargeSpec);
                                    XmlElement dosage = tx2.CreateNode("dosage", tem_list[i]["dosage"].ToString());
                                    pres_mc_charge_info_row.AppendChild(dosage);
                                    XmlElement dosageUnit = tx2.CreateNode("dosageunit", tem_list[i]["dosage_units"].ToString());
                                    pres_mc_charge_info_row.AppendChild(dosageUnit);
                             // The unit price is derived as charges divided by amount in float
                             // arithmetic rather than read from a price column. For example,
                             // charges 12.5 and amount 5 give "2.5".
                             XmlElement charge_price = tx2.CreateNode("charge_price", (float.Parse(
                                        tem_list[i]["charges"].ToString()) 
                                        / float.Parse(tem_list[i]["amount"].ToString())).ToString());
                                    pres_mc_charge_info_row.AppendChild(charge_price);
                                    // amount is emitted as stored and is the divisor for
                                    // charge_price above; persistDays takes abidance, which the
                                    // union sets to 0 for treatment rows.
                                    XmlElement amounts = tx2.CreateNode("amount", tem_list[i]["amount"].ToString());
                                    pres_mc_charge_info_row.AppendChild(amounts);
                                    XmlElement persistDays = tx2.CreateNode("persistDays", tem_list[i]["abidance"].ToString());
                                    pres_mc_charge_info_row.AppendChild(persistDays);
                                    // Each detail row runs its own lookup in ADMINISTRATION_DICT
                                    // by name. Without a match, supplycode and supplyname are
                                    // emitted empty; treatment rows carry an empty ADMINISTRATION
                                    // from the union.
                                    string adminsql = "select * from  ADMINISTRATION_DICT where administration_name='" + tem_list[i]["ADMINISTRATION"].ToString().Replace("'", "''") + "'";
                                    DataTable dataTableAdmin = ToOracle.ExecuteSqlToDT(adminsql);
                                    if (dataTableAdmin != null && dataTableAdmin.Rows.Count > 0)
                                    {
                                        XmlElement supplycode = tx2.CreateNode("supplycode", dataTableAdmin.Rows[0]["administration_code"].ToString());
                                        pres_mc_charge_info_row.AppendChild(supplycode);
                                        XmlElement supplyname = tx2.CreateNode("supplyname", dataTableAdmin.Rows[0]["administration_name"].ToString());
                                        pres_mc_charge_info_row.AppendChild(supplyname);
                                    }
                                    else
                                    {
                                        XmlElement supplycode = tx2.CreateNode("supplycode", "");
                                        pres_mc_charge_info_row.AppendChild(supplycode);
                                        XmlElement supplyname = tx2.CreateNode("supplyname", "");
                                        pres_mc_charge_info_row.AppendChild(supplyname);
                                    }
                                    // Frequency is resolved the same way against perform_freq_dict
                                    // by freq_desc, and that dictionary's serial_no becomes
                                    // freqcode.
                                    string perfsql = " select * from perform_freq_dict where  freq_desc='" + tem_list[i]["frequency"].ToString().Replace("'", "''") + "'";
                                    DataTable dataTableperf = ToOracle.ExecuteSqlToDT(perfsql);
                                    if (dataTableperf != null && dataTableperf.Rows.Count > 0)
                                    {
                                        XmlElement freq_code = tx2.CreateNode("freqcode", dataTableperf.Rows[0]["serial_no"].ToString());
                                        pres_mc_charge_info_row.AppendChild(freq_code);
                                        XmlElement freq_name = tx2.CreateNode("freqname", dataTableperf.Rows[0]["freq_desc"].ToString());
                                        pres_mc_charge_info_row.AppendChild(freq_name);
                                    }
                                    else
                                    {
                                        XmlElement freq_code = tx2.CreateNode("freqcode", "");
                                        pres_mc_charge_info_row.AppendChild(freq_code);
                                        XmlElement freq_name = tx2.CreateNode("freqname", "");
                                        pres_mc_charge_info_row.AppendChild(freq_name);
                                    }
                                    XmlElement amount_unit = tx2.CreateNode("amountunit", tem_list[i]["units"].ToString());
                                    pres_mc_charge_info_row.AppendChild(amount_unit);
                                    XmlElement total = tx2.CreateNode("total", tem_list[i]["charges"].ToString());
                                    pres_mc_charge_info_row.AppendChild(total);
                                    // caoyao_fu carries REPETITION, which the union sets to 0 for
                                    // treatment rows.
                                    XmlElement caoyao_fu = tx2.CreateNode("caoyao_fu", tem_list[i]["REPETITION"].ToString());
                                    pres_mc_charge_info_row.AppendChild(caoyao_fu);
                                    // note is created here but appended after bill_code and
                                    // billname, so the row's children end in the order caoyao_fu,
                                    // bill_code, billname, note.
                                    XmlElement note = tx2.CreateNode("note", "");
                                    XmlElement bill_code = tx2.CreateNode("bill_code", tem_list[i]["item_class"].ToString());
                                      pres_mc_charge_info_row.AppendChild(bill_code);
                                    // billname takes class_name from BILL_ITEM_CLASS_DICT for the
                                    // row's item_class, and falls back to the raw class code when
                                    // no entry exists.
                                    string billClassSql="           select * from   BILL_ITEM_CLASS_DICT  where CLASS_CODE='"+ tem_list[i]["item_class"].ToString().Replace("'", "''")+"' ";
                                    DataTable dataTablepay = ToOracle.ExecuteSqlToDT(billClassSql);
                                    if (dataTablepay != null && dataTablepay.Rows.Count>0)
                                    {
                                        XmlElement bill_name = tx2.CreateNode("billname", dataTablepay.Rows[0]["class_name"].ToString());
                                        pres_mc_charge_info_row.AppendChild(bill_name); 

                                    }
                                    else
                                    {
                                        XmlElement bill_name = tx2.CreateNode("billname", tem_list[i]["item_class"].ToString());
                                        pres_mc_charge_info_row.AppendChild(bill_name);
                                    }
                                    pres_mc_charge_info_row.AppendChild(note);
                                    pres_mc_charge_details.AppendChild(pres_mc_charge_info_row);

                                }
                            }
                            // prescriptionamount is the sum of charges over this group's rows and
                            // stays 0 if the group has no rows.
                            XmlElement prescription_amount = tx2.CreateNode("prescriptionamount", amount.ToString());
                            pres_mc_info_row.AppendChild(prescription_amount);
                            //doeign_doctor
                            string sqls = "select * from STAFF_DICT where name='"+ operator_by.Replace("'", "''") + "'";
                            // The doctor code is looked up in STAFF_DICT by name, using the
                            // ordered_by_doctor of the group's last row, and its user_name is
                            // emitted.
                            DataTable dataTabledoc = ToOracle.ExecuteSqlToDT(sqls);
                            if (dataTabledoc != null && dataTabledoc.Rows.Count>0)
                            {
                                XmlElement pres_mc_code = tx2.CreateNode("doctorcode", dataTabledoc.Rows[0]["user_name"].ToString());
                                pres_mc_info_row.AppendChild(pres_mc_code);
                            }
                            else
                            {
                                // Without a STAFF_DICT match, doctorcode is emitted empty while
                                // doctorname still shows the name text.
                                XmlElement pres_mc_code = tx2.CreateNode("doctorcode", "");
                                pres_mc_info_row.AppendChild(pres_mc_code);
                            }
                            XmlElement pres_mc_doctor = tx2.CreateNode("doctorname", operator_by);
                            pres_mc_info_row.AppendChild(pres_mc_doctor);
                            // details is attached after the doctor elements, so within each
                            // prescriptionrow doctorcode and doctorname come before details.
                            pres_mc_info_row.AppendChild(pres_mc_charge_details);
                            pres_list.AppendChild(pres_mc_info_row);
                        }
                        // visitdeptid comes from the last detail row processed; its name comes
                        // from DEPT_DICT and is empty when the code is not found.
                        XmlElement dept_code = tx2.CreateNode("visitdeptid", visit_dept_code);
                        visit.AppendChild(dept_code);
                        string deptsq = "select * from  DEPT_DICT where dept_code='" + visit_dept_code.Replace("'", "''") + "'";
                        DataTable dataTable3 = ToOracle.ExecuteSqlToDT(deptsq);
                        XmlElement dept_name = tx2.CreateNode("visitdeptname", dataTable3 != null && dataTable3.Rows.Count > 0 ? dataTable3.Rows[0]["dept_name"].ToString() : "");
                        visit.AppendChild(dept_name);

                        // The visit-level doctor repeats the STAFF_DICT lookup for the final
                        // operator_by value.
                        string sqls2 = "select * from STAFF_DICT where name='" + operator_by.Replace("'", "''") + "'";
                        DataTable dataTabledoc2 = ToOracle.ExecuteSqlToDT(sqls2);
                        if (dataTabledoc2 != null && dataTabledoc2.Rows.Count>0)
                        {
                            XmlElement pres_mc_code = tx2.CreateNode("doctorcode", dataTabledoc2.Rows[0]["user_name"].ToString());
                            visit.AppendChild(pres_mc_code);
                        }
                        else
                        {
                            XmlElement pres_mc_code = tx2.CreateNode("doctorcode", "");
                            visit.AppendChild(pres_mc_code);
                        }
                        XmlElement doctorname = tx2.CreateNode("doctorname", operator_by);
                        visit.AppendChild(doctorname);
                        // Parses the last row's visit_date string and reformats it as yyyy-MM-dd;
                        // a string that DateTime.Parse cannot read throws into the catch block.
                        XmlElement fee_date = tx2.CreateNode("visitdate", DateTime.Parse(visit_date).ToString("yyyy-MM-dd"));
                        visit.AppendChild(fee_date);

                        //处方
                        data_info.AppendChild(pres_list);
                        //收费大类
                        XmlElement sum_list = tx2.CreateNode("paysummarys");
                        // Every class in BILL_ITEM_CLASS_DICT gets a summaryrow, including classes
                        // with no matching lines.
                        string summaryType = "select * from  BILL_ITEM_CLASS_DICT ";
                        DataTable summaryTypeTB = ToOracle.ExecuteSqlToDT(summaryType);
                        if (summaryTypeTB != null && summaryTypeTB.Rows.Count > 0)
                        {
                            for (int i = 0; i < summaryTypeTB.Rows.Count; i++)
                            {
                                XmlElement price_row = tx2.CreateNode("summaryrow");
                                // Sums charges over all dataTable2 rows of this class. A row whose
                                // charges fails to parse is skipped here rather than ending the
                                // reply, unlike the detail loop above, where such a value throws.
                                var temsummaryTypeTB = dataTable2.Select(" item_class='" + summaryTypeTB.Rows[i]["class_code"].ToString() + "' ");
                                decimal tempcharge = 0;
                                if (temsummaryTypeTB != null && temsummaryTypeTB.Length > 0)
                                {
                                    foreach (var tem in temsummaryTypeTB)
                                    {
                                        try
                                        {
                                            tempcharge += decimal.Parse(tem["charges"].ToString());
                                        }
                                        catch (Exception)
                                        {                                          
                                        }
                                    }
                                }
                                XmlElement statistics_code = tx2.CreateNode("billcode", summaryTypeTB.Rows[i]["class_code"].ToString());
                                price_row.AppendChild(statistics_code);
                                XmlElement statistics_name = tx2.CreateNode("billname", summaryTypeTB.Rows[i]["class_name"].ToString());
                                price_row.AppendChild(statistics_name);
                                // tempcharge starts at 0 for each class, so the charge text is "0"
                                // when no line matched.
                                XmlElement statistics_charges = tx2.CreateNode("charge", tempcharge.ToString());
                                price_row.AppendChild(statistics_charges);
                                sum_list.AppendChild(price_row);
                            }
                        }
                        data_info.AppendChild(sum_list);
                        //total fee
                        XmlElement pay_info = tx2.CreateNode("payinfo");
                        // totalamount is the sum of all charges and amount is the sum of all
                        // COSTS, both accumulated in the prescription loop above.
                        XmlElement total_amount = tx2.CreateNode("totalamount", total_charges.ToString());
                        pay_info.AppendChild(total_amount);
                        XmlElement self_fee_amount = tx2.CreateNode("amount", total_cost.ToString());
                        pay_info.AppendChild(self_fee_amount);
                        data_info.AppendChild(pay_info);
                        // datainfo is registered under response after returnresult, and the
                        // combined document becomes strRetXml.
                        tx2.SetNodeValue("response", data_info);
                        this.strRetXml = tx2.GetXmlString();
                    }
                    else
                    {
                        // This is the case where the patient exists but has no matching charge
                        // lines. The reply gives returncode "0" with a message, followed by a
                        // datainfo skeleton in the success layout with every value empty.
                        ToXML tx2 = new ToXML();
                        tx2.CreatXml();
                        XmlElement res = tx2.CreateNode("returnresult");
                        XmlElement ecode1 = tx2.CreateNode("returncode", "0");
                        res.AppendChild(ecode1);
                        XmlElement emsg1 = tx2.CreateNode("errormsg", "失败，未查找到该患者的未缴费信息！");
                        res.AppendChild(emsg1);
                        tx2.SetNodeValue("response", res);

                        XmlElement data_info = tx2.CreateNode("datainfo");
                        XmlElement visit = tx2.CreateNode("visit");
                        XmlElement visitid = tx2.CreateNode("visitid", "");
                        visit.AppendChild(visitid);
                        XmlElement visitdeptid = tx2.CreateNode("visitdeptid", "");
                        XmlElement visitdeptname = tx2.CreateNode("visitdeptname", "");
                        XmlElement doctorcode = tx2.CreateNode("doctorcode", "");
                        XmlElement doctorname = tx2.CreateNode("doctorname", "");
                        XmlElement visitdate = tx2.CreateNode("visitdate", "");
                        visit.AppendChild(visitdeptid);
                        visit.AppendChild(visitdeptname);
                        visit.AppendChild(doctorcode);
                        visit.AppendChild(doctorname);
                        visit.AppendChild(visitdate);
                        XmlElement diag_list = tx2.CreateNode("diags");
                        // The single-pass loop emits exactly one empty diagrow, so diags always
                        // has one child.
                        for (int i = 0; i < 1; i++)
                        {
                            XmlElement diag_row = tx2.CreateNode("diagrow");
                            XmlElement no1 = tx2.CreateNode("diagno", "");
                            diag_row.AppendChild(no1);
                            XmlElement icdcode = tx2.CreateNode("icdcode", "");
                            diag_row.AppendChild(icdcode);
                            XmlElement icdname = tx2.CreateNode("icdname", "");
                            diag_row.AppendChild(icdname);
                            XmlElement main_flag = tx2.CreateNode("main_flag", "");
                            diag_row.AppendChild(main_flag);
                            XmlElement checkflag = tx2.CreateNode("checkflag", "");
                            diag_row.AppendChild(checkflag);

                            diag_list.AppendChild(diag_row);
                        }
                        visit.AppendChild(diag_list);
                        data_info.AppendChild(visit);
                        XmlElement med_record = tx2.CreateNode("medicalrecord");
                        XmlElement recordno = tx2.CreateNode("id", "");
                        med_record.AppendChild(recordno);
                        XmlElement zs = tx2.CreateNode("zs", "");
                        med_record.AppendChild(zs);
                        XmlElement xbs = tx2.CreateNode("xbs", "");
                        med_record.AppendChild(xbs);
                        XmlElement mzzd = tx2.CreateNode("mzzd", "");
                        med_record.AppendChild(mzzd);
                        XmlElement ywgms = tx2.CreateNode("ywgms", "");
                        med_record.AppendChild(ywgms);
                        XmlElement jws = tx2.CreateNode("jws", "");
                        med_record.AppendChild(jws);
                        XmlElement mzyz = tx2.CreateNode("mzyz", "");
                        med_record.AppendChild(mzyz);
                        XmlElement mzcl = tx2.CreateNode("mzcl", "");
                        med_record.AppendChild(mzcl);
                        XmlElement grs = tx2.CreateNode("grs", "");
                        med_record.AppendChild(grs);
                        XmlElement blcontent = tx2.CreateNode("blcontent", "");
                        med_record.AppendChild(blcontent);

                        data_info.AppendChild(med_record);

                        // Emits one empty prescriptionrow holding one empty detailrow. Here
                        // doctorcode and doctorname come before prescriptionStatus, and total
                        // holds the fixed text "金额" instead of a number.
                        XmlElement pres_list = tx2.CreateNode("prescriptions");
                        {
                            XmlElement pres_row = tx2.CreateNode("prescriptionrow");
                            XmlElement pres_no = tx2.CreateNode("prescriptionid", "");
                            pres_row.AppendChild(pres_no);
                            XmlElement pres_type_code = tx2.CreateNode("prescriptiontypecode", "");
                            pres_row.AppendChild(pres_type_code);
                            XmlElement pres_type_name = tx2.CreateNode("prescriptiontypename", "");
                            pres_row.AppendChild(pres_type_name);
                            XmlElement Doctor_Code = tx2.CreateNode("doctorcode", "");
                            pres_row.AppendChild(Doctor_Code);
                            XmlElement Doctor_Name = tx2.CreateNode("doctorname", "");
                            pres_row.AppendChild(Doctor_Name);
                            XmlElement PrescriptionStatus = tx2.CreateNode("prescriptionStatus", "");
                            pres_row.AppendChild(PrescriptionStatus);
                            XmlElement Pres_Amount = tx2.CreateNode("prescriptionamount", "");
                            pres_row.AppendChild(Pres_Amount);
                            XmlElement Pres_Note = tx2.CreateNode("note", "");
                            pres_row.AppendChild(Pres_Note);
                            XmlElement Details = tx2.CreateNode("details");

                            for (int i = 0; i < 1; i++)
                            {
                                XmlElement pres_detail_row = tx2.CreateNode("detailrow");
                                XmlElement ItemNo1 = tx2.CreateNode("itemno", "");
                                pres_detail_row.AppendChild(ItemNo1);
                                XmlElement ItemType1 = tx2.CreateNode("itemtype", "");
                                pres_detail_row.AppendChild(ItemType1);
                                XmlElement chargecode1 = tx2.CreateNode("chargecode", "");
                                pres_detail_row.AppendChild(chargecode1);
                                XmlElement chargename1 = tx2.CreateNode("charge_name", "");
                                pres_detail_row.AppendChild(chargename1);
                                XmlElement chargespec1 = tx2.CreateNode("charge_spec", "");
                                pres_detail_row.AppendChild(chargespec1);
                                XmlElement dossage1 = tx2.CreateNode("dosage", "");
                                pres_detail_row.AppendChild(dossage1);
                                XmlElement dossage_unit1 = tx2.CreateNode("dosageunit", "");
                                pres_detail_row.AppendChild(dossage_unit1);
                                XmlElement chargeprice1 = tx2.CreateNode("charge_price", "");
                                pres_detail_row.AppendChild(chargeprice1);
                                XmlElement amount1 = tx2.CreateNode("amount", "");
                                pres_detail_row.AppendChild(amount1);
                                XmlElement presdays1 = tx2.CreateNode("persistDays", "");
                                pres_detail_row.AppendChild(presdays1);
                                XmlElement supplycode = tx2.CreateNode("supplycode", "");
                                pres_detail_row.AppendChild(supplycode);
                                XmlElement supplyname = tx2.CreateNode("supplyname", "");
                                pres_detail_row.AppendChild(supplyname);
                                XmlElement freq_code = tx2.CreateNode("freqcode", "");
                                pres_detail_row.AppendChild(freq_code);
                                XmlElement freq_name = tx2.CreateNode("freqname", "");
                                pres_detail_row.AppendChild(freq_name);
                                XmlElement amount_unit = tx2.CreateNode("amountunit", "");
                                pres_detail_row.AppendChild(amount_unit);

                                XmlElement total = tx2.CreateNode("total", "金额");
                                pres_detail_row.AppendChild(total);
                                XmlElement caoyao_fu = tx2.CreateNode("caoyao_fu", "");
                                pres_detail_row.AppendChild(caoyao_fu);
                                XmlElement note = tx2.CreateNode("note", "");
                                pres_detail_row.AppendChild(note);

                                Details.AppendChild(pres_detail_row);
                            }
                            pres_row.AppendChild(Details);
                            pres_list.AppendChild(pres_row);
                        }
                        data_info.AppendChild(pres_list);
                        // A single empty summaryrow and an empty payinfo complete the skeleton.
                        XmlElement sum_list = tx2.CreateNode("paysummarys");
                        XmlElement sum_row = tx2.CreateNode("summaryrow");
                        XmlElement bill_code = tx2.CreateNode("billcode", "");
                        sum_row.AppendChild(bill_code);
                        XmlElement bill_name = tx2.CreateNode("billname", "");
                        sum_row.AppendChild(bill_name);
                        XmlElement charge = tx2.CreateNode("charge", "");
                        sum_row.AppendChild(charge);
                        sum_list.AppendChild(sum_row);
                        data_info.AppendChild(sum_list);
                        XmlElement pay_info = tx2.CreateNode("payinfo");
                        XmlElement total_amount = tx2.CreateNode("totalamount", "");
                        pay_info.AppendChild(total_amount);
                        XmlElement Self_Fee_Amount = tx2.CreateNode("amount", "");
                        pay_info.AppendChild(Self_Fee_Amount);
                        data_info.AppendChild(pay_info);

                        // The skeleton datainfo is registered under response after returnresult,
                        // as in the success branch.
                        tx2.SetNodeValue("response", data_info);
                        this.strRetXml = tx2.GetXmlString();
                    }
                }
                else
                {
                    // This is the case where no patient matched the lookup. The reply uses the
                    // same empty skeleton as the no-charges case and differs only in its errormsg
                    // text.
                    ToXML tx3 = new ToXML();
                    tx3.CreatXml();
                    XmlElement res = tx3.CreateNode("returnresult");
                    XmlElement ecode1 = tx3.CreateNode("returncode", "0");
                    res.AppendChild(ecode1);
                    XmlElement emsg1 = tx3.CreateNode("errormsg", "失败，未查找到该患者的就诊信息！");
                    res.AppendChild(emsg1);
                    tx3.SetNodeValue("response", res);

                    XmlElement data_info = tx3.CreateNode("datainfo");
                    XmlElement visit = tx3.CreateNode("visit");
                    XmlElement visitid = tx3.CreateNode("visitid", "");
                    visit.AppendChild(visitid);
                    XmlElement visitdeptid = tx3.CreateNode("visitdeptid", "");
                    visit.AppendChild(visitdeptid);
                    XmlElement visitdeptname = tx3.CreateNode("visitdeptname", "");
                    visit.AppendChild(visitdeptname);
                    XmlElement doctorcode = tx3.CreateNode("doctorcode", "");
                    visit.AppendChild(doctorcode);
                    XmlElement doctorname = tx3.CreateNode("doctorname", "");
                    visit.AppendChild(doctorname);
                    XmlElement visitdate = tx3.CreateNode("visitdate", "");
                    visit.AppendChild(visitdate);
                    XmlElement diag_list = tx3.CreateNode("diags");
                    for (int i = 0; i < 1; i++)
                    {
                        XmlElement diag_row = tx3.CreateNode("diagrow");
                        XmlElement no1 = tx3.CreateNode("diagno", "");
                        diag_row.AppendChild(no1);
                        XmlElement icdcode = tx3.CreateNode("icdcode", "");
                        diag_row.AppendChild(icdcode);
                        XmlElement icdname = tx3.CreateNode("icdname", "");
                        diag_row.AppendChild(icdname);
                        XmlElement main_flag = tx3.CreateNode("main_flag", "");
                        diag_row.AppendChild(main_flag);
                        XmlElement checkflag = tx3.CreateNode("checkflag", "");
                        diag_row.AppendChild(checkflag);

                        diag_list.AppendChild(diag_row);
                    }
                    visit.AppendChild(diag_list);
                    data_info.AppendChild(visit);
                    XmlElement med_record = tx3.CreateNode("medicalrecord");
                    XmlElement recordid = tx3.CreateNode("id", "");
                    med_record.AppendChild(recordid);
                    XmlElement zs = tx3.CreateNode("zs", "");
                    med_record.AppendChild(zs);
                    XmlElement xbs = tx3.CreateNode("xbs", "");
                    med_record.AppendChild(xbs);
                    XmlElement mzzd = tx3.CreateNode("mzzd", "");
                    med_record.AppendChild(mzzd);
                    XmlElement ywgms = tx3.CreateNode("ywgms", "");
                    med_record.AppendChild(ywgms);
                    XmlElement jws = tx3.CreateNode("jws", "");
                    med_record.AppendChild(jws);
                    XmlElement mzyz = tx3.CreateNode("mzyz", "");
                    med_record.AppendChild(mzyz);
                    XmlElement mzcl = tx3.CreateNode("mzcl", "");
                    med_record.AppendChild(mzcl);
                    XmlElement grs = tx3.CreateNode("grs", "");
                    med_record.AppendChild(grs);
                    XmlElement blcontent = tx3.CreateNode("blcontent", "");
                    med_record.AppendChild(blcontent);

                    data_info.AppendChild(med_record);

                    XmlElement pres_list = tx3.CreateNode("prescriptions");
                    XmlElement pres_row = tx3.CreateNode("prescriptionrow");
                    XmlElement pres_id = tx3.CreateNode("prescriptionid", "");
                    pres_row.AppendChild(pres_id);
                    XmlElement pres_type_code = tx3.CreateNode("prescriptiontypecode", "");
                    pres_row.AppendChild(pres_type_code);
                    XmlElement pres_type_name = tx3.CreateNode("prescriptiontypename", "");
                    pres_row.AppendChild(pres_type_name);
                    XmlElement pres_doctor_code = tx3.CreateNode("doctorcode", "");
                    pres_row.AppendChild(pres_doctor_code);
                    XmlElement pres_doctor_name = tx3.CreateNode("doctorname", "");
                    pres_row.AppendChild(pres_doctor_name);
                    XmlElement pres_status = tx3.CreateNode("prescriptionStatus", "");
                    pres_row.AppendChild(pres_status);
                    XmlElement pres_amount = tx3.CreateNode("prescriptionamount", "");
                    pres_row.AppendChild(pres_amount);
                    XmlElement pres_note = tx3.CreateNode("note", "");
                    pres_row.AppendChild(pres_note);
                    XmlElement details = tx3.CreateNode("details");

                    for (int i = 0; i < 1; i++)
                    {
                        XmlElement detail_row = tx3.CreateNode("detailrow");
                        XmlElement item_no = tx3.CreateNode("itemno", "");
                        detail_row.AppendChild(item_no);
                        XmlElement item_type = tx3.CreateNode("itemtype", "");
                        detail_row.AppendChild(item_type);
                        XmlElement charge_code = tx3.CreateNode("chargecode", "");
                        detail_row.AppendChild(charge_code);
                        XmlElement charge_name = tx3.CreateNode("charge_name", "");
                        detail_row.AppendChild(charge_name);
                        XmlElement charge_spec = tx3.CreateNode("charge_spec", "");
                        detail_row.AppendChild(charge_spec);
                        XmlElement dosage = tx3.CreateNode("dosage", "");
                        detail_row.AppendChild(dosage);
                        XmlElement dosage_unit = tx3.CreateNode("dosageunit", "");
                        detail_row.AppendChild(dosage_unit);
                        XmlElement charge_price = tx3.CreateNode("charge_price", "");
                        detail_row.AppendChild(charge_price);
                        XmlElement amount = tx3.CreateNode("amount", "");
                        detail_row.AppendChild(amount);
                        XmlElement persist_days = tx3.CreateNode("persistDays", "");
                        detail_row.AppendChild(persist_days);
                        XmlElement supplycode = tx3.CreateNode("supplycode", "");
                        detail_row.AppendChild(supplycode);
                        XmlElement supplyname = tx3.CreateNode("supplyname", "");
                        detail_row.AppendChild(supplyname);
                        XmlElement freq_code = tx3.CreateNode("freqcode", "");
                        detail_row.AppendChild(freq_code);
                        XmlElement freq_name = tx3.CreateNode("freqname", "");
                        detail_row.AppendChild(freq_name);
                        XmlElement amount_unit = tx3.CreateNode("amountunit", "");
                        detail_row.AppendChild(amount_unit);
                        XmlElement total = tx3.CreateNode("total", "金额");
                        detail_row.AppendChild(total);
                        XmlElement caoyao_fu = tx3.CreateNode("caoyao_fu", "");
                        detail_row.AppendChild(caoyao_fu);
                        XmlElement note = tx3.CreateNode("note", "");
                        detail_row.AppendChild(note);

                        details.AppendChild(detail_row);
                    }
                    pres_row.AppendChild(details);
                    pres_list.AppendChild(pres_row);
                    data_info.AppendChild(pres_list);
                    XmlElement sum_list = tx3.CreateNode("paysummarys");
                    XmlElement sum_row = tx3.CreateNode("summaryrow");
                    XmlElement bill_code = tx3.CreateNode("billcode", "");
                    sum_row.AppendChild(bill_code);
                    XmlElement bill_name = tx3.CreateNode("billname", "");
                    sum_row.AppendChild(bill_name);
                    XmlElement charge = tx3.CreateNode("charge", "");
                    sum_row.AppendChild(charge);
                    sum_list.AppendChild(sum_row);
                    data_info.AppendChild(sum_list);
                    XmlElement pay_info = tx3.CreateNode("payinfo");
                    XmlElement total_amount = tx3.CreateNode("totalamount", "");
                    pay_info.AppendChild(total_amount);
                    XmlElement self_fee_amount = tx3.CreateNode("amount", "");
                    pay_info.AppendChild(self_fee_amount);
                    data_info.AppendChild(pay_info);

                    tx3.SetNodeValue("response", data_info);
                    this.strRetXml = tx3.GetXmlString();
                }

                // Logged before the AesJiaMi step, so the log holds the reply's XML text.
                AddLog.AddTxt(strRetXml.ToString(), "查询成功或失败返回记录", "GetBillAndDetail");
                strXmlEncode = AESHelper.AesJiaMi(strRetXml, strKey);
                return strXmlEncode;
            }
            catch (Exception ex)
            {
                // Any exception lands here, whether from the AesJieMi step, a database call, a
                // number or date parse, or a missing column. The reply carries returncode "0" with
                // the full ex.ToString() text as errormsg, stack trace included, and is logged and
                // passed through AesJiaMi like the other replies.
                ToXML tx = new ToXML();
                tx.CreatXml();
                XmlElement res = tx.CreateNode("returnresult");
                XmlElement ecode1 = tx.CreateNode("returncode", "0");
                res.AppendChild(ecode1);
                XmlElement emsg1 = tx.CreateNode("errormsg", ex.ToString());
                res.AppendChild(emsg1);
                tx.SetNodeValue("response", res);
                this.strRetXml = tx.GetXmlString();
                AddLog.AddTxt(strRetXml.ToString(), "异常 ", "GetBillAndDetail");
                strXmlEncode = AESHelper.AesJiaMi(strRetXml, strKey);
                return strXmlEncode;
            }
        }

        /// <summary>Each distinct value of the column, as key and value, in first-seen order.</summary>
        private static Dictionary<string, string> GetDistinctValues(DataTable table, string column)
        {
            // Keys and values are the same string, so the dictionary works as a set; the caller
            // walks its entries to decide the order of prescription rows.
            Dictionary<string, string> items = new Dictionary<string, string>();
            foreach (DataRow row in table.Rows)
            {
                // A DBNull cell becomes an empty string, so all rows without a serial_no fall into
                // one "" group.
                string value = row[column].ToString();
                // Repeated values are skipped, so a serial_no that appears on five rows yields one
                // entry and therefore one prescription row.
                if (!items.ContainsKey(value))
                {
                    items.Add(value, value);
                }
            }
            return items;
        }
    }
}
