/*
 * Tests the platform service's outpatient bill query and payment, and its four inpatient queries,
 * against a database that each test first empties and then refills. Two seeders fill it: one for
 * patient P1's unpaid visit today, one for patient Z1's two stays. Each seeder deletes all rows
 * from every table it inserts into, so the rows a test reads come only from the seeder it calls. A
 * test sends a request string to one Service method through Enc and reads the reply with XPath
 * through Text. It uses Sql and Scalar to change or read the tables before and after the call.
 */
using System;
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>The platform's encrypted outpatient bill and inpatient query methods.</summary>
    public class PlatformBillTests : Caller
    {
        /// <summary>
        /// Fixed once per run as yyyy-MM-dd. The same text goes into the seeded SQL date literals
        /// and is the expected value of the bill's visitdate.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

        /// <summary>Patient P1 with today's visit: a drug (serial S1) and a blood test (serial S2), both unpaid.</summary>
        private static void OutpatientBill()
        {
            // An Oracle to_date expression that is spliced into the inserts, so visit_date holds
            // midnight of today and matches the day the bill query looks for.
            string day = "to_date('" + Today + "','yyyy-mm-dd')";
            // Every table is cleared before the inserts. Receipts written by an earlier payment
            // would otherwise remain, and this test's counts and scalars read back those tables.
            // The two serials S1 (drug, presc_no 11, amount 2, costs 25) and S2 (blood test,
            // appoint_no E1, costs 30) are the units that are billed and paid. Their orders_costs
            // rows carry ordered_by_doctor and ordered_by_dept, which must match staff_dict and
            // dept_dict for the reply's doctor and department. The drug's price row has no stop
            // date, while the test's price row has one.
            Sql("delete from pat_master_index", "delete from clinic_master", "delete from outp_presc_t", "delete from outp_treat_rec_t",
                "delete from outp_orders_costs", "delete from outp_mr", "delete from diagnosis_dict", "delete from administration_dict",
                "delete from perform_freq_dict", "delete from bill_item_class_dict", "delete from dept_dict", "delete from staff_dict",
                "delete from price_list", "delete from outp_rcpt_master", "delete from drug_presc_master_temp",
                "delete from drug_presc_detail_temp", "delete from outp_order_desc", "delete from outp_bill_items",
                "delete from outp_payments_money", "delete from exam_appoints", "delete from exam_items",
                "delete from lab_test_master", "delete from lab_test_items",
                "insert into pat_master_index (patient_id, name, name_phonetic, id_no, identity, charge_type) values ('P1', '张三', 'ZS', '110101199001011234', '一般', '自费')",
                "insert into clinic_master (visit_date, visit_no, patient_id, registering_date) values (" + day + ", 1, 'P1', to_date('" + Today + " 08:30:00','yyyy-mm-dd hh24:mi:ss'))",
                "insert into outp_presc_t (visit_date, visit_no, serial_no, presc_no, item_no, item_class, drug_code, drug_name, drug_spec, firm_id, units, repetition, abidance, dosage, dosage_units, administration, frequency, order_no, dispensary, charge_indicator) values (" + day + ", 1, 'S1', 11, 1, 'A', 'D001', '阿莫西林', '0.25g*24', 'F01', '盒', 1, 3, 0.5, 'g', '口服', '一日三次', 1, '西药房', 0)",
                "insert into outp_treat_rec_t (visit_date, visit_no, serial_no, item_no, item_class, item_code, item_name, item_spec, units, frequency, appoint_no, charge_indicator) values (" + day + ", 1, 'S2', 1, 'C', 'T001', '血常规', '次', '次', null, 'E1', 0)",
                "insert into outp_orders_costs (patient_id, visit_date, visit_no, serial_no, order_class, order_no, order_sub_no, item_no, item_code, item_name, item_spec, units, amount, costs, charges, performed_by, ordered_by_dept, ordered_by_doctor, class_on_rcpt, charge_indicator) values ('P1', " + day + ", 1, 'S1', 'A', 1, 1, 1, 'D001', '阿莫西林', '0.25g*24', '盒', 2, 25, 25, '西药房', 'D01', '张医生', 'A1', 0)",
                "insert into outp_orders_costs (patient_id, visit_date, visit_no, serial_no, order_class, order_no, order_sub_no, item_no, item_code, item_name, item_spec, units, amount, costs, charges, performed_by, ordered_by_dept, ordered_by_doctor, class_on_rcpt, charge_indicator) values ('P1', " + day + ", 1, 'S2', 'C', 1, 1, 1, 'T001', '血常规', '次', '次', 1, 30, 30, 'D02', 'D01', '张医生', 'C1', 0)",
                "insert into outp_mr (patient_id, visit_date, visit_no, diag_desc, illness_desc, med_history, anamnesis, advice, body_exam, individual) values ('P1', " + day + ", 1, '上呼吸道感染', '咳嗽三天', '发热', '无', '多饮水', '咽红', '无')",
                "insert into diagnosis_dict (diagnosis_code, diagnosis_name) values ('J06.9', '上呼吸道感染')",
                "insert into perform_freq_dict (serial_no, freq_desc) values (3, '一日三次')",
                "insert into bill_item_class_dict (class_code, class_name) values ('A', '西药')",
                "insert into bill_item_class_dict (class_code, class_name) values ('C', '检验')",
                "insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name) values ('U01', '张医生')",
                "insert into price_list (item_code, item_spec, units, start_date, stop_date, class_on_outp_rcpt, class_on_reckoning, subj_code) values ('T001', '次', '次', to_date('2020-01-01','yyyy-mm-dd'), to_date('2099-12-31','yyyy-mm-dd'), 'C1', 'R2', 'K2')",
                "insert into price_list (item_code, item_spec, units, start_date, class_on_outp_rcpt, class_on_reckoning, subj_code) values ('D001', '0.25g*24', '盒', to_date('2020-01-01','yyyy-mm-dd'), 'A1', 'R1', 'K1')",
                "insert into exam_appoints (exam_no, patient_id, billing_indicator) values ('E1', 'P1', 0)",
                "insert into exam_items (exam_no, billing_indicator) values ('E1', 0)",
                "insert into lab_test_master (test_no, patient_id, billing_indicator) values ('E1', 'P1', 0)",
                "insert into lab_test_items (test_no, billing_indicator) values ('E1', 0)");
        }

        /// <summary>Patient Z1's stay 2: admitted 2024-03-01 to 内科, still in, with deposits and charges.</summary>
        private static void Inpatient(string chargeType)
        {
            // Stay 1 is discharged, is 北京社保, and has dept D09, which has no dept_dict row. Stay 2
            // is still open and takes the caller's charge type. Of the three prepayment rows one
            // is 作废, inserted out of time order. Of the four bill rows one already carries receipt
            // R9, and class '02' has no fee dict entry.
            Sql("delete from pat_visit", "delete from dept_dict", "delete from diagnosis", "delete from pats_in_hospital",
                "delete from prepayment_rcpt", "delete from inp_bill_detail", "delete from inp_rcpt_fee_dict",
                "insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into pat_visit (patient_id, visit_id, admission_date_time, discharge_date_time, dept_admission_to, charge_type) values ('Z1', 1, to_date('2024-01-05 09:00:00','yyyy-mm-dd hh24:mi:ss'), to_date('2024-01-10 10:00:00','yyyy-mm-dd hh24:mi:ss'), 'D09', '北京社保')",
                "insert into pat_visit (patient_id, visit_id, admission_date_time, discharge_date_time, dept_admission_to, charge_type) values ('Z1', 2, to_date('2024-03-01 08:15:00','yyyy-mm-dd hh24:mi:ss'), null, 'D01', '" + chargeType + "')",
                "insert into diagnosis (patient_id, visit_id, diagnosis_type, diagnosis_desc) values ('Z1', 2, '1', '肺炎')",
                "insert into pats_in_hospital (patient_id, visit_id, prepayments, total_charges) values ('Z1', 2, 3000, 1250.5)",
                "insert into prepayment_rcpt (patient_id, visit_id, transact_type, transact_date, amount) values ('Z1', 2, '交款', to_date('2024-03-02 10:00:00','yyyy-mm-dd hh24:mi:ss'), 1000)",
                "insert into prepayment_rcpt (patient_id, visit_id, transact_type, transact_date, amount) values ('Z1', 2, '交款', to_date('2024-03-01 08:20:00','yyyy-mm-dd hh24:mi:ss'), 2000)",
                "insert into prepayment_rcpt (patient_id, visit_id, transact_type, transact_date, amount) values ('Z1', 2, '作废', to_date('2024-03-01 09:00:00','yyyy-mm-dd hh24:mi:ss'), 500)",
                "insert into inp_bill_detail (patient_id, visit_id, billing_date_time, rcpt_no, class_on_inp_rcpt, item_name, item_spec, units, item_price, amount, charges) values ('Z1', 2, to_date('2024-03-01 12:00:00','yyyy-mm-dd hh24:mi:ss'), null, '01', '床位费', '普通', '天', 50, 1, 50)",
                "insert into inp_bill_detail (patient_id, visit_id, billing_date_time, rcpt_no, class_on_inp_rcpt, item_name, item_spec, units, item_price, amount, charges) values ('Z1', 2, to_date('2024-03-02 12:00:00','yyyy-mm-dd hh24:mi:ss'), null, '01', '床位费', '普通', '天', 50, 1, 50)",
                "insert into inp_bill_detail (patient_id, visit_id, billing_date_time, rcpt_no, class_on_inp_rcpt, item_name, item_spec, units, item_price, amount, charges) values ('Z1', 2, to_date('2024-03-02 15:00:00','yyyy-mm-dd hh24:mi:ss'), null, '02', '头孢', '1g', '支', 12.5, 4, 50)",
                "insert into inp_bill_detail (patient_id, visit_id, billing_date_time, rcpt_no, class_on_inp_rcpt, item_name, item_spec, units, item_price, amount, charges) values ('Z1', 2, to_date('2024-03-02 16:00:00','yyyy-mm-dd hh24:mi:ss'), 'R9', '02', '已结', '1g', '支', 10, 1, 10)",
                "insert into inp_rcpt_fee_dict (fee_class_code, fee_class_name) values ('01', '床位费')");
        }

        /// <summary>
        /// The request identifies the patient by card number (the seeded id_no) and name, and
        /// leaves patientid empty.
        /// </summary>
        [Fact]
        public void GetBillAndDetailListsTodaysUnpaidBill()
        {
            // Seeds the unpaid visit that every assertion below reads.
            OutpatientBill();
            var reply = Enc(Service.GetBillAndDetail, "<request>" + Invoker + "<requestdata><cardtype>01</cardtype><cardno>110101199001011234</cardno>"
                + "<patientid></patientid><name>张三</name></requestdata></request>");

            // Return code "1" is success and "0" is refusal throughout these tests.
            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            // The visit node's visitid carries the patient id, not the visit number.
            Assert.Equal("P1", Text(reply, "response/datainfo/visit/visitid"));
            // The ICD code J06.9 is reached only through diagnosis_dict's name, which equals
            // outp_mr.diag_desc, because the record stores the diagnosis as text.
            Assert.Equal("J06.9", Text(reply, "response/datainfo/visit/diags/diagrow/icdcode"));
            Assert.Equal("D01", Text(reply, "response/datainfo/visit/visitdeptid"));
            Assert.Equal("内科", Text(reply, "response/datainfo/visit/visitdeptname"));
            // The doctor code U01 comes from staff_dict, whose name equals the costs row's
            // ordered_by_doctor.
            Assert.Equal("U01", Text(reply, "response/datainfo/visit/doctorcode"));
            Assert.Equal(Today, Text(reply, "response/datainfo/visit/visitdate"));
            // zs is expected to carry outp_mr.illness_desc.
            Assert.Equal("咳嗽三天", Text(reply, "response/datainfo/medicalrecord/zs"));
            // The expected id is today's date in the current culture's default DateTime text, then
            // "_" and visit number 1.
            Assert.Equal(DateTime.Today.ToString() + "_1", Text(reply, "response/datainfo/medicalrecord/id"));
            string drug = "response/datainfo/prescriptions/prescriptionrow[prescriptionid='S1']";
            // The prescription amount is the S1 costs row's charge of 25.
            Assert.Equal("25", Text(reply, drug + "/prescriptionamount"));
            // itemtype is 0 for a serial taken from outp_presc_t and 1 for one taken from
            // outp_treat_rec_t, as the S2 check below shows.
            Assert.Equal("0", Text(reply, drug + "/details/detailrow/itemtype"));
            Assert.Equal("阿莫西林", Text(reply, drug + "/details/detailrow/charge_name"));
            // The unit price is derived from the costs row: charges 25 divided by amount 2 gives
            // 12.5.
            Assert.Equal("12.5", Text(reply, drug + "/details/detailrow/charge_price"));
            // The frequency code 3 is the perform_freq_dict serial whose freq_desc equals the
            // prescription's frequency text.
            Assert.Equal("3", Text(reply, drug + "/details/detailrow/freqcode"));
            Assert.Equal("盒", Text(reply, drug + "/details/detailrow/amountunit"));
            // billname is the bill_item_class_dict name of item_class A.
            Assert.Equal("西药", Text(reply, drug + "/details/detailrow/billname"));
            string test = "response/datainfo/prescriptions/prescriptionrow[prescriptionid='S2']";
            Assert.Equal("1", Text(reply, test + "/details/detailrow/itemtype"));
            Assert.Equal("血常规", Text(reply, test + "/details/detailrow/charge_name"));
            // The summary groups by item class, so class C holds the single test charge of 30.
            Assert.Equal("30", Text(reply, "response/datainfo/paysummarys/summaryrow[billcode='C']/charge"));
            // The total is the sum of both unpaid serials: 25 + 30 = 55.
            Assert.Equal("55", Text(reply, "response/datainfo/payinfo/totalamount"));

            // With the department dictionary empty the visit is still returned, and only the
            // department name is blank. The second request also shows that patientid alone is
            // enough to find the bill.
            Sql("delete from dept_dict");
            var noDept = Enc(Service.GetBillAndDetail, "<request>" + Invoker + "<requestdata><patientid>P1</patientid></requestdata></request>");
            Assert.Equal("", Text(noDept, "response/datainfo/visit/visitdeptname"));
        }

        [Fact]
        public void BillAccountMzChargesThePrescriptions()
        {
            OutpatientBill();
            // Pays both serials for their full total of 55 with paytype 1.
            var reply = Enc(Service.BillAccountMz, Pay("55", "1", "S1", "S2"));

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            // pay_id is the new receipt number. The next two checks expect 14 characters that
            // start with today's yyyyMMdd.
            string rcpt = Text(reply, "response/hisinfo/pay_id");
            Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), rcpt.Substring(0, 8));
            Assert.Equal(14, rcpt.Length);
            // The receipt master also copies the patient's name_phonetic from pat_master_index.
            Assert.Equal("55", Scalar("select total_charges from outp_rcpt_master where rcpt_no='" + rcpt + "' and name_phonetic='ZS'"));
            Assert.Equal("55", Scalar("select payment_amount from outp_payments_money where rcpt_no='" + rcpt + "'"));
            // The drug serial becomes a dispensing prescription under its presc_no 11 for the
            // drug's 25. prescribed_by is expected as the staff code U01, not the doctor's name.
            Assert.Equal("25", Scalar("select payments from drug_presc_master_temp where rcpt_no='" + rcpt + "' and presc_no=11 and prescribed_by='U01'"));
            // The dispensed quantity is the costs row's amount of 2.
            Assert.Equal("2", Scalar("select quantity from drug_presc_detail_temp where presc_no=11"));
            Assert.Equal("2", Scalar("select count(*) from outp_order_desc where rcpt_no='" + rcpt + "' and patient_id='P1'"));
            // Bill items carry the derived unit price of 12.5 (25 / 2) and the costs row's
            // class_on_rcpt A1.
            Assert.Equal("12.5", Scalar("select item_price from outp_bill_items where rcpt_no='" + rcpt + "' and item_code='D001' and class_on_rcpt='A1'"));
            // Each paid serial is marked charged in its source table and in both of its costs
            // rows. This is what makes the second payment below find nothing unpaid.
            Assert.Equal("1", Scalar("select charge_indicator from outp_presc_t where serial_no='S1'"));
            Assert.Equal("1", Scalar("select charge_indicator from outp_treat_rec_t where serial_no='S2'"));
            Assert.Equal("2", Scalar("select sum(charge_indicator) from outp_orders_costs"));
            // The exam and lab rows linked by S2's appoint_no E1 are marked billed, and the exam
            // gets S2's 30.
            Assert.Equal("30", Scalar("select charges from exam_appoints where exam_no='E1' and billing_indicator=1"));
            Assert.Equal("1", Scalar("select billing_indicator from lab_test_items where test_no='E1'"));

            // Paying S1 again is refused, because its charge_indicator is now 1.
            var again = Enc(Service.BillAccountMz, "<request>" + Invoker + "<requestdata><patientid>P1</patientid><prescriptions>"
                + "<prescriptionrow><prescriptionid>S1</prescriptionid></prescriptionrow></prescriptions></requestdata></request>");
            Assert.Equal("0", Text(again, "response/returnresult/returncode"));
            Assert.Equal("根据处方参数未查询到相应未缴费记录！请确认是否已经交费再次查询", Text(again, "response/returnresult/errormsg"));

            // An empty prescription list is refused before any lookup.
            var none = Enc(Service.BillAccountMz, "<request>" + Invoker + "<requestdata><patientid>P1</patientid><prescriptions></prescriptions></requestdata></request>");
            Assert.Equal("参数处方号未传递，不允许结算！", Text(none, "response/returnresult/errormsg"));
        }

        [Fact]
        public void BillAccountMzTakesTheCallersFilledTemplate()
        {
            // The request is the service's own published template with its blank fields filled in,
            // so the template's element names, such as prescriptionno, must be accepted too.
            OutpatientBill();
            var request = new System.Xml.XmlDocument();
            request.LoadXml(DataDLL.PortHandle.GetXml.BillAccountMz());
            // SelectSingleNode returns null for a name the template lacks, so a missing requestid,
            // password, patientid, visited, totalamount or paytype element would stop the loop
            // with a NullReferenceException. The id and password are the pair the service accepts.
            foreach (string[] pair in new[] { new[] { "requestid", "YOUR_ID" }, new[] { "password", "YOUR_PASSWORD" }, new[] { "patientid", "P1" },
                new[] { "visited", "" }, new[] { "totalamount", "55" }, new[] { "paytype", "1" } })
            {
                request.SelectSingleNode("//" + pair[0]).InnerText = pair[1];
            }
            // The template must contain at least two prescriptionno elements, or the index [1]
            // throws.
            request.SelectNodes("//prescriptionno")[0].InnerText = "S1";
            request.SelectNodes("//prescriptionno")[1].InnerText = "S2";
            // Only the return code is checked, since the table writes are covered by the test
            // above.
            Assert.Equal("1", Text(Enc(Service.BillAccountMz, request.OuterXml), "response/returnresult/returncode"));
        }

        private static string Pay(string total, string paytype, params string[] serials)
        {
            // One prescriptionrow per serial: Pay("55", "1", "S1", "S2") joins the serials as
            // S1</prescriptionid></prescriptionrow><prescriptionrow><prescriptionid>S2. With no
            // serials the result still holds one row with an empty prescriptionid.
            return "<request>" + Invoker + "<requestdata><patientid>P1</patientid><prescriptions><prescriptionrow><prescriptionid>"
                + string.Join("</prescriptionid></prescriptionrow><prescriptionrow><prescriptionid>", serials)
                + "</prescriptionid></prescriptionrow></prescriptions><totalamount>" + total + "</totalamount><paytype>" + paytype + "</paytype></requestdata></request>";
        }

        [Fact]
        public void BillAccountMzBillsOnlyThePaidTestsAndWritesAllOrNothing()
        {
            // Paying only the drug serial S1 for 25 must leave E1's exam and lab rows unbilled,
            // because they are linked to S2 alone.
            OutpatientBill();
            Assert.Equal("1", Text(Enc(Service.BillAccountMz, Pay("25", "1", "S1")), "response/returnresult/returncode"));
            Assert.Equal("0", Scalar("select billing_indicator from exam_appoints where exam_no='E1'"));
            Assert.Equal("0", Scalar("select billing_indicator from lab_test_items where test_no='E1'"));

            // Reseeding clears the receipt just written, so the zero count below concerns only the
            // failing payment.
            OutpatientBill();
            // Oracle syntax. With exam_items gone, the exam step of the payment fails partway,
            // after the receipt would already have been written.
            Sql("rename table exam_items to exam_items_away");
            try
            {
                // The failure comes back as return code 0 and not as an exception. No receipt
                // master row survives, so the earlier writes of the payment do not remain.
                Assert.Equal("0", Text(Enc(Service.BillAccountMz, Pay("55", "1", "S1", "S2")), "response/returnresult/returncode"));
                Assert.Equal("0", Scalar("select count(*) from outp_rcpt_master"));
            }
            finally
            {
                // Restores the table even when an assertion fails, because later tests seed and
                // bill exam_items.
                Sql("rename table exam_items_away to exam_items");
            }
        }

        [Fact]
        public void BillAccountMzBackAnswersItsEmptyReply()
        {
            // Unlike the others, this method is called with AesJiaMi and AesJieMi by hand. The
            // reply is expected to decrypt to an empty string, which cannot be loaded as XML and
            // read by XPath.
            string request = "<request>" + Invoker + "<requestdata><pay_id>1</pay_id></requestdata></request>";
            Assert.Equal("", SystemModel.DisposeModel.AESHelper.AesJieMi(Service.BillAccountMzBack(SystemModel.DisposeModel.AESHelper.AesJiaMi(request, Key)), Key));
        }

        [Fact]
        public void QueryInOutPatientRecordListsTheStays()
        {
            // Stay 2 is self-paying here, so bjyb for it is expected as 1.
            Inpatient("自费");
            var reply = Enc(Service.QueryInOutPatientRecord, "<request>" + Invoker + "<requestdata><patientid>Z1</patientid>"
                + "<begin_date>2024-01-01</begin_date><end_date>2024-12-31</end_date></requestdata></request>");

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            // Both stays fall inside the 2024 range, including stay 1, which is already
            // discharged.
            Assert.Equal(2, reply.SelectNodes("response/data/data_row").Count);
            string stay = "response/data/data_row[zycs='2']";
            // zyh joins patient id and visit id with "_". The other inpatient queries take this
            // value back as zyid.
            Assert.Equal("Z1_2", Text(reply, stay + "/zyh"));
            Assert.Equal("内科", Text(reply, stay + "/ryks"));
            Assert.Equal("2024-03-01 08:15:00", Text(reply, stay + "/rysj"));
            // An open stay has no discharge time, so cysj is empty and zyzt reads 住院中.
            Assert.Equal("", Text(reply, stay + "/cysj"));
            Assert.Equal("肺炎", Text(reply, stay + "/zzd"));
            Assert.Equal("住院中", Text(reply, stay + "/zyzt"));
            // bjyb is 1 for the self-paying stay and 0 for the 北京社保 stay 1 below.
            Assert.Equal("1", Text(reply, stay + "/bjyb"));
            Assert.Equal("3000", Text(reply, stay + "/deposit"));
            // The balance is prepayments minus total charges from pats_in_hospital: 3000 - 1250.5
            // = 1749.5000, with four decimals.
            Assert.Equal("1749.5000", Text(reply, stay + "/balance"));
            string past = "response/data/data_row[zycs='1']";
            Assert.Equal("2024-01-10 10:00:00", Text(reply, past + "/cysj"));
            Assert.Equal("已出院", Text(reply, past + "/zyzt"));
            Assert.Equal("0", Text(reply, past + "/bjyb"));
            // Stay 1's D09 has no dept_dict row, so ryks is empty. It has no pats_in_hospital row,
            // so balance is empty too.
            Assert.Equal("", Text(reply, past + "/ryks"));
            Assert.Equal("", Text(reply, past + "/balance"));
        }

        [Fact]
        public void QueryDepositRecordListsTheValidDepositsInOrder()
        {
            Inpatient("自费");
            // The zyid Z1_2 selects patient Z1's stay 2.
            var reply = Enc(Service.QueryDepositRecord, "<request>" + Invoker + "<requestdata><zyid>Z1_2</zyid></requestdata></request>");

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            var rows = reply.SelectNodes("response/data/payDetail");
            // The 作废 row of 500 is left out, so only the two 交款 rows remain.
            Assert.Equal(2, rows.Count);
            // Rows come in transaction time order: the 2000 paid at 2024-03-01 08:20 comes before
            // the 1000 inserted first but paid on 2024-03-02.
            Assert.Equal("2024-03-01 08:20:00", rows[0]["payTime"].InnerText);
            Assert.Equal("2000", rows[0]["payAmount"].InnerText);
            Assert.Equal("1000", rows[1]["payAmount"].InnerText);
        }

        [Fact]
        public void QueryDailyChargeListsTheUnsettledItemsOfTheDays()
        {
            Inpatient("自费");
            // A single-day range of 2024-03-02.
            var reply = Enc(Service.QueryDailyCharge, "<request>" + Invoker + "<requestdata><zyid>Z1_2</zyid>"
                + "<begin_date>2024-03-02</begin_date><end_date>2024-03-02</end_date></requestdata></request>");

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            // Three bill rows fall on that day, but the one with receipt R9 is already settled and
            // drops out. This leaves the second bed fee and 头孢.
            Assert.Equal(2, reply.SelectNodes("response/data/fydetail").Count);
            Assert.Equal("床位费", Text(reply, "response/data/fydetail[fyflbm='01']/fyflmc"));
            string drug = "response/data/fydetail[fyflbm='02']";
            // Class '02' has no inp_rcpt_fee_dict entry, so its name falls back to the fixed text
            // 未配置的分类.
            Assert.Equal("未配置的分类", Text(reply, drug + "/fyflmc"));
            Assert.Equal("头孢", Text(reply, drug + "/fymc"));
            Assert.Equal("12.5", Text(reply, drug + "/unitPrice"));
            Assert.Equal("4", Text(reply, drug + "/amount"));
            // je is the row's stored charges: 12.5 × 4 = 50.
            Assert.Equal("50", Text(reply, drug + "/je"));

            // Reseeding stay 2 as 北京社保 makes the same query refuse with return code 0.
            Inpatient("北京社保");
            var refused = Enc(Service.QueryDailyCharge, "<request>" + Invoker + "<requestdata><zyid>Z1_2</zyid>"
                + "<begin_date>2024-03-02</begin_date><end_date>2024-03-02</end_date></requestdata></request>");
            Assert.Equal("0", Text(refused, "response/returnresult/returncode"));
            Assert.Equal("当前患者为北京社保患者。不允许查询相关记录！", Text(refused, "response/returnresult/errormsg"));
        }

        [Fact]
        public void QueryBillChargeSumsTheChargesByFeeClass()
        {
            Inpatient("自费");
            // With no date range, all of stay 2's bill rows are summed.
            var reply = Enc(Service.QueryBillCharge, "<request>" + Invoker + "<requestdata><zyid>Z1_2</zyid></requestdata></request>");

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            Assert.Equal(2, reply.SelectNodes("response/data/fydetail").Count);
            // Class '01' sums the two bed fees: 50 + 50 = 100.
            Assert.Equal("100", Text(reply, "response/data/fydetail[fyflbm='01']/fee"));
            Assert.Equal("床位费", Text(reply, "response/data/fydetail[fyflbm='01']/fyflmc"));
            // The unconfigured class '02' comes back with an empty fyflbm. Its fee of 60 is 50 +
            // 10, so here the R9 row is counted as well.
            Assert.Equal("60", Text(reply, "response/data/fydetail[fyflbm='']/fee"));
        }

        [Fact]
        public void EveryMethodRefusesAWrongInvoker()
        {
            // One request carries the fields of all six methods, so each method has its own input
            // present and differs only by the password. requestid is the accepted one and the
            // password is not.
            string bad = "<request><invoker><requestid>YOUR_ID</requestid><password>bad</password></invoker><requestdata>"
                + "<patientid>P1</patientid><zyid>Z1_2</zyid><begin_date>2024-01-01</begin_date><end_date>2024-12-31</end_date>"
                + "<prescriptions><prescriptionrow><prescriptionid>S1</prescriptionid></prescriptionrow></prescriptions></requestdata></request>";
            // BillAccountMzBack is not in this list.
            foreach (Func<string, string> method in new Func<string, string>[] { Service.GetBillAndDetail, Service.BillAccountMz,
                Service.QueryInOutPatientRecord, Service.QueryDepositRecord, Service.QueryDailyCharge, Service.QueryBillCharge })
            {
                var reply = Enc(method, bad);
                Assert.Equal("0", Text(reply, "response/returnresult/returncode"));
                // Every method gives the same refusal text.
                Assert.Equal("访问用户名和密码不一致！", Text(reply, "response/returnresult/errormsg"));
            }
        }

        [Fact]
        public void QueriesWithoutRowsSaySo()
        {
            OutpatientBill();
            // The visit remains but has no prescription or treatment rows. This gives the "no
            // unpaid bill" message, distinct from the "no visit" message for unknown patient P9
            // below.
            Sql("delete from outp_presc_t", "delete from outp_treat_rec_t");
            var noBill = Enc(Service.GetBillAndDetail, "<request>" + Invoker + "<requestdata><patientid>P1</patientid></requestdata></request>");
            Assert.Equal("失败，未查找到该患者的未缴费信息！", Text(noBill, "response/returnresult/errormsg"));
            var noPatient = Enc(Service.GetBillAndDetail, "<request>" + Invoker + "<requestdata><patientid>P9</patientid></requestdata></request>");
            Assert.Equal("失败，未查找到该患者的就诊信息！", Text(noPatient, "response/returnresult/errormsg"));

            Inpatient("自费");
            // Both stays fall outside 2025, so the range holds none.
            var noStay = Enc(Service.QueryInOutPatientRecord, "<request>" + Invoker + "<requestdata><patientid>Z1</patientid>"
                + "<begin_date>2025-01-01</begin_date><end_date>2025-12-31</end_date></requestdata></request>");
            Assert.Equal("没有改患者的住院记录！", Text(noStay, "response/returnresult/errormsg"));
            // All deposits belong to stay 2, so stay 1 has none.
            var noDeposit = Enc(Service.QueryDepositRecord, "<request>" + Invoker + "<requestdata><zyid>Z1_1</zyid></requestdata></request>");
            Assert.Equal("没有预交金记录！", Text(noDeposit, "response/returnresult/errormsg"));
            // Stay 2 has no bill rows on 2024-04-01.
            var noDaily = Enc(Service.QueryDailyCharge, "<request>" + Invoker + "<requestdata><zyid>Z1_2</zyid>"
                + "<begin_date>2024-04-01</begin_date><end_date>2024-04-01</end_date></requestdata></request>");
            Assert.Equal("没有查询到有效数据！", Text(noDaily, "response/returnresult/errormsg"));
            // All bill rows belong to stay 2, so summing stay 1 finds none.
            var noBillCharge = Enc(Service.QueryBillCharge, "<request>" + Invoker + "<requestdata><zyid>Z1_1</zyid></requestdata></request>");
            Assert.Equal("没有查询的需要的记录！", Text(noBillCharge, "response/returnresult/errormsg"));
        }
    }
}
