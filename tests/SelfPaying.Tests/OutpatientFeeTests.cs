/*
 * Tests for the kiosk's outpatient and inpatient fee calls on Service, which take and return plain
 * XML. Helper methods seed the prescription, receipt, inpatient and card tables, and others build
 * request strings. Tests then check reply fields and, for the record-book purchase, the rows
 * written back, which are read through Scalar. Several calls give fixed or empty answers, and
 * their tests pin only the result code, the message and the empty fields. Unparsable input or a
 * malformed date is expected to produce "-1" with a system-error prefix.
 */
using System;
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>The kiosk's plain-XML outpatient fee methods: prescriptions, payment records, record books, receipts.</summary>
    public class OutpatientFeeTests : Caller
    {
        /// <summary>
        /// Seeds visit 1 of P1 on 1 May 2024 with clinic_no C1. It holds an unpaid drug line
        /// (charge_indicator 0), a paid drug line (1) that must be skipped, and an unpaid treatment
        /// line.
        /// </summary>
        private static void ToPayRows()
        {
            Sql("delete from clinic_master", "delete from outp_presc", "delete from outp_treat_rec",
                "insert into clinic_master (visit_date, visit_no, patient_id, clinic_no) values (to_date('2024-05-01','yyyy-mm-dd'), 1, 'P1', 'C1')",
                "insert into outp_presc (visit_date, visit_no, serial_no, presc_no, item_no, drug_code, drug_name, drug_spec, units, amount, charges, charge_indicator) values (to_date('2024-05-01','yyyy-mm-dd'), 1, 'S1', 101, 1, 'D1', '阿莫西林', '0.25g*24', '盒', 2, 25.5, 0)",
                "insert into outp_presc (visit_date, visit_no, serial_no, presc_no, item_no, drug_code, drug_name, drug_spec, units, amount, charges, charge_indicator) values (to_date('2024-05-01','yyyy-mm-dd'), 1, 'S1', 101, 2, 'D2', '已缴药', '1g', '支', 1, 9, 1)",
                "insert into outp_treat_rec (visit_date, visit_no, serial_no, item_no, item_code, item_name, item_spec, units, amount, charges, charge_indicator) values (to_date('2024-05-01','yyyy-mm-dd'), 1, 'S2', 1, 'T1', '换药', '/', '次', 3, 30, 0)");
        }

        /// <summary>
        /// Builds the to-pay request for one patient. RecipeSEQ carries clinic_no C1 and RecipeDate
        /// the visit date, so only PatientID changes between tests.
        /// </summary>
        private static string ToPayRequest(string patientId) =>
            "<Request><TransCode>CW004</TransCode><RecipeDate>2024-05-01</RecipeDate><PatientID>" + patientId
            + "</PatientID><RecipeSEQ>C1</RecipeSEQ><UserID>U1</UserID></Request>";

        [Fact]
        public void QueryToPayDetailListsUnpaidDrugsThenTreatments()
        {
            ToPayRows();

            var reply = Plain(Service.QueryToPayDetail, ToPayRequest("P1"));

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            // There are two items: the paid drug line is dropped, and the drug comes before the
            // treatment.
            Assert.Equal(2, reply.SelectNodes("response/List/Item").Count);
            // A drug ItemID is 'A_' followed by serial_no and item_no, and its RecipeSEQ is the
            // presc_no.
            Assert.Equal("A_S1_1", Text(reply, "response/List/Item[1]/ItemID"));
            Assert.Equal("101", Text(reply, "response/List/Item[1]/RecipeSEQ"));
            Assert.Equal("阿莫西林", Text(reply, "response/List/Item[1]/Name"));
            Assert.Equal("0.25g*24", Text(reply, "response/List/Item[1]/Spec"));
            // Price is charges divided by amount, 25.5 / 2 = 12.75, printed with four decimals.
            // Cost keeps the stored charges.
            Assert.Equal("12.7500", Text(reply, "response/List/Item[1]/Price"));
            Assert.Equal("2", Text(reply, "response/List/Item[1]/Quantity"));
            Assert.Equal("25.5", Text(reply, "response/List/Item[1]/Cost"));
            // A treatment line has no prescription number, so its RecipeSEQ is 0. Its ItemID uses
            // the 'B_' prefix, and its serial_no is also returned as a field of its own.
            Assert.Equal("0", Text(reply, "response/List/Item[2]/RecipeSEQ"));
            Assert.Equal("B_S2_1", Text(reply, "response/List/Item[2]/ItemID"));
            Assert.Equal("S2", Text(reply, "response/List/Item[2]/serial_no"));
            Assert.Equal("换药", Text(reply, "response/List/Item[2]/Name"));
            // 30 charges over 3 units gives 10, again printed with four decimals.
            Assert.Equal("10.0000", Text(reply, "response/List/Item[2]/Price"));
            Assert.Equal("30", Text(reply, "response/List/Item[2]/Cost"));
        }

        [Fact]
        public void QueryToPayDetailFailsForAPatientWithNothingToPay()
        {
            ToPayRows();

            // P9 has no clinic_master row for that date and clinic_no, so no lines match and the
            // call fails.
            var reply = Plain(Service.QueryToPayDetail, ToPayRequest("P9"));

            Assert.Equal("-1", Text(reply, "response/ResultCode"));
            Assert.Equal("查询待缴费挂号列表信息失败！", Text(reply, "response/ErrorMsg"));
        }

        [Fact]
        public void QueryPrePaymentCostAnswersWithEmptyCosts()
        {
            // Nothing is seeded; the call answers success with empty TotalCost and OwnCost.
            var reply = Plain(Service.QueryPrePaymentCost, "<request><TransCode>CW005</TransCode><RegisterNO>R1</RegisterNO><RecipeSEQ>101</RecipeSEQ><UserID>U1</UserID></request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("自助缴费预结算（HIS 负责医保预结算）成功！", Text(reply, "response/ErrorMsg"));
            Assert.Equal("", Text(reply, "response/TotalCost"));
            Assert.Equal("", Text(reply, "response/OwnCost"));
        }

        [Fact]
        public void GetStaffDiscountAnswersOneEmptyItem()
        {
            // A List element with RecipeSEQ and Cost as attributes is accepted and answered with
            // one empty item.
            var reply = Plain(Service.GetStaffDiscount, "<request><TransCode>CW008</TransCode><PatientID>P1</PatientID><WorkerID>W1</WorkerID>"
                + "<UserID>U1</UserID><List RecipeSEQ=\"101\" Cost=\"25.5\" /></request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("职工折扣计算成功！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, reply.SelectNodes("response/List/Item").Count);
            Assert.Equal("", Text(reply, "response/List/Item/Cost"));

            // Putting the same values on an Item child of List makes the call answer "-1", so the
            // request shape decides success.
            var bad = Plain(Service.GetStaffDiscount, "<request><TransCode>CW008</TransCode><PatientID>P1</PatientID><WorkerID>W1</WorkerID>"
                + "<UserID>U1</UserID><List><Item RecipeSEQ=\"101\" Cost=\"25.5\" /></List></request>");
            Assert.Equal("-1", Text(bad, "response/ResultCode"));
        }

        private static void PayRecordRows()
        {
            // P1 has three receipts: R1 on 10 May, R2 at 18:00 on 31 May and R3 on 1 June. R1 has
            // two payment rows, the second with 5 refunded. Only R1 has a bill item.
            Sql("delete from outp_rcpt_master", "delete from outp_payments_money", "delete from outp_bill_items",
                "insert into outp_rcpt_master (rcpt_no, patient_id, charge_type, visit_date, total_costs) values ('R1', 'P1', '自费', to_date('2024-05-10 10:00:00','yyyy-mm-dd hh24:mi:ss'), 25.5)",
                "insert into outp_rcpt_master (rcpt_no, patient_id, charge_type, visit_date, total_costs) values ('R2', 'P1', '医保', to_date('2024-05-31 18:00:00','yyyy-mm-dd hh24:mi:ss'), 8)",
                "insert into outp_rcpt_master (rcpt_no, patient_id, charge_type, visit_date, total_costs) values ('R3', 'P1', '自费', to_date('2024-06-01 08:00:00','yyyy-mm-dd hh24:mi:ss'), 3)",
                "insert into outp_payments_money (rcpt_no, payment_no, money_type, refunded_amount) values ('R1', 1, '自微信', 0)",
                "insert into outp_payments_money (rcpt_no, payment_no, money_type, refunded_amount) values ('R1', 2, '自现金', 5)",
                "insert into outp_payments_money (rcpt_no, payment_no, money_type, refunded_amount) values ('R2', 1, '医保统筹', 0)",
                "insert into outp_bill_items (rcpt_no, item_no, item_name, amount, units, item_price, charges) values ('R1', 1, '阿莫西林', 2, '盒', 12.75, 25.5)");
        }

        [Fact]
        public void QueryPayRecordListListsReceiptsOfTheDays()
        {
            PayRecordRows();

            var reply = Plain(Service.QueryPayRecordList, "<Request><TransCode>CW005</TransCode><PatientID>P1</PatientID><BeginDate>2024-05-01</BeginDate>"
                + "<EndDate>2024-05-31</EndDate><UserID>U1</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            // The 1–31 May range returns two items. R2 at 18:00 on the end date still counts, so
            // the end date covers its whole day, while R3 on 1 June is left out.
            Assert.Equal(2, reply.SelectNodes("response/List/Item").Count);
            Assert.Equal("25.5", Text(reply, "response/List/Item[InvoiceNO='R1']/TotalCost"));
            // R1 has two payment rows, and the reply shows the money_type of payment_no 2.
            Assert.Equal("自现金", Text(reply, "response/List/Item[InvoiceNO='R1']/PayTypeName"));
            // PayDate is DateTime.ToString() of visit_date, so it follows the current culture.
            Assert.Equal(new DateTime(2024, 5, 10, 10, 0, 0).ToString(), Text(reply, "response/List/Item[InvoiceNO='R1']/PayDate"));
            Assert.Equal("自费", Text(reply, "response/List/Item[InvoiceNO='R1']/PactName"));
            // R2's stored money_type is not echoed; the reply names the payment 预交金 instead.
            Assert.Equal("预交金", Text(reply, "response/List/Item[InvoiceNO='R2']/PayTypeName"));
        }

        [Fact]
        public void QueryPayRecordListFailsOnNoReceiptsOrABadDate()
        {
            PayRecordRows();

            // These requests leave out TransCode and UserID. An empty July range gives the no-rows
            // failure.
            var none = Plain(Service.QueryPayRecordList, "<Request><PatientID>P1</PatientID><BeginDate>2024-07-01</BeginDate><EndDate>2024-07-31</EndDate></Request>");
            Assert.Equal("-1", Text(none, "response/ResultCode"));
            Assert.Equal("查询缴费记录列表失败！", Text(none, "response/ErrorMsg"));

            // An unparsable BeginDate is reported as a system error, not as the no-rows failure.
            var bad = Plain(Service.QueryPayRecordList, "<Request><PatientID>P1</PatientID><BeginDate>x</BeginDate><EndDate>2024-07-31</EndDate></Request>");
            Assert.Equal("-1", Text(bad, "response/ResultCode"));
            Assert.StartsWith("系统错误：", Text(bad, "response/ErrorMsg"));
        }

        [Fact]
        public void QueryPayRecordDetailListsTheReceiptItems()
        {
            PayRecordRows();

            // The lookup succeeds by InvoiceNO while RegisterNO is empty.
            var reply = Plain(Service.QueryPayRecordDetail, "<Request><TransCode>CW006</TransCode><InvoiceNO>R1</InvoiceNO><RegisterNO></RegisterNO><UserID>U1</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("阿莫西林", Text(reply, "response/List/Item/ItemName"));
            Assert.Equal("2", Text(reply, "response/List/Item/Quantity"));
            Assert.Equal("盒", Text(reply, "response/List/Item/Unit"));
            // Price here is item_price as stored (12.75), whereas QueryToPayDetail derives its
            // price from charges and amount.
            Assert.Equal("12.75", Text(reply, "response/List/Item/Price"));
            Assert.Equal("25.5", Text(reply, "response/List/Item/Cost"));

            // An unknown receipt number gives the detail failure message.
            var none = Plain(Service.QueryPayRecordDetail, "<Request><InvoiceNO>R9</InvoiceNO></Request>");
            Assert.Equal("-1", Text(none, "response/ResultCode"));
            Assert.Equal("查询缴费记录详细失败！", Text(none, "response/ErrorMsg"));
        }

        [Fact]
        public void QueryToPayDetailSIAnswersItsFixedItem()
        {
            // Nothing is seeded; the call answers one fixed item, and its Days field holds a
            // payment message.
            var reply = Plain(Service.QueryToPayDetailSI, "<Request><TransCode>CW007</TransCode><RecipeDate>2024-05-01</RecipeDate><RecipeSEQ>101</RecipeSEQ><UserID>U1</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功查询处方费用明细（医保）！", Text(reply, "response/ErrorMsg"));
            Assert.Equal("缴费成功！", Text(reply, "response/List/Item/Days"));
        }

        private static void InHospitalRows()
        {
            // P2 (inp_no ZY001) has a discharged first stay and an open second stay from 1 May
            // 2024, while P4 has only a discharged stay. The bill and prepayment rows are set so
            // that only the open stay's unsettled charges and unused deposits add up to the
            // asserted totals.
            Sql("delete from pat_master_index", "delete from pat_visit", "delete from dept_dict", "delete from inp_bill_detail", "delete from prepayment_rcpt",
                "insert into pat_master_index (patient_id, inp_no, name, sex, date_of_birth, id_no, charge_type) values ('P2', 'ZY001', '李四', '男', to_date('1980-03-15','yyyy-mm-dd'), '110101198003150011', '医保')",
                "insert into pat_master_index (patient_id, inp_no, name, sex, date_of_birth, id_no, charge_type) values ('P4', 'ZY004', '赵六', '女', to_date('1970-01-01','yyyy-mm-dd'), '', '自费')",
                "insert into pat_visit (patient_id, visit_id, dept_admission_to, admission_date_time, discharge_date_time, bedno, total_payments) values ('P2', 1, '0301', to_date('2023-01-01','yyyy-mm-dd'), to_date('2023-01-09','yyyy-mm-dd'), '03', 10)",
                "insert into pat_visit (patient_id, visit_id, dept_admission_to, admission_date_time, discharge_date_time, bedno, total_payments) values ('P2', 2, '0301', to_date('2024-05-01 08:30:00','yyyy-mm-dd hh24:mi:ss'), null, '12', 1000)",
                "insert into pat_visit (patient_id, visit_id, dept_admission_to, admission_date_time, discharge_date_time, bedno, total_payments) values ('P4', 1, '0301', to_date('2023-01-01','yyyy-mm-dd'), to_date('2023-01-09','yyyy-mm-dd'), '05', 10)",
                "insert into dept_dict (dept_code, dept_name) values ('0301', '心内科')",
                "insert into inp_bill_detail (patient_id, visit_id, rcpt_no, charges) values ('P2', 2, null, 100.5)",
                "insert into inp_bill_detail (patient_id, visit_id, rcpt_no, charges) values ('P2', 2, null, 50)",
                "insert into inp_bill_detail (patient_id, visit_id, rcpt_no, charges) values ('P2', 2, 'X1', 999)",
                "insert into inp_bill_detail (patient_id, visit_id, rcpt_no, charges) values ('P2', 1, null, 200)",
                "insert into prepayment_rcpt (patient_id, amount, visit_id, used_flag) values ('P2', 500, 2, '0')",
                "insert into prepayment_rcpt (patient_id, amount, visit_id, used_flag) values ('P2', 300, 0, '0')",
                "insert into prepayment_rcpt (patient_id, amount, visit_id, used_flag) values ('P2', 700, 2, '1')");
        }

        [Fact]
        public void QueryInHospitalPatientInfoGivesTheOpenStayAndItsBalance()
        {
            InHospitalRows();

            var reply = Plain(Service.QueryInHospitalPatientInfo, "<Request><TransCode>CW002</TransCode><CardNO>ZY001</CardNO><CardTypeID>5</CardTypeID><UserID>U1</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            // InPatientNO joins patient_id and the open visit_id with an underscore: P2 and 2 give
            // P2_2.
            Assert.Equal("P2_2", Text(reply, "response/InPatientNO"));
            Assert.Equal("李四", Text(reply, "response/PatientName"));
            Assert.Equal(new DateTime(1980, 3, 15).ToString(), Text(reply, "response/Birthday"));
            // The expected age in whole years is the year difference minus one if 15 March has not
            // yet come this year, so the assertion holds on any run date.
            Assert.Equal((DateTime.Today.Year - 1980 - (DateTime.Today < new DateTime(DateTime.Today.Year, 3, 15) ? 1 : 0)).ToString(), Text(reply, "response/PatientAge"));
            Assert.Equal(new DateTime(2024, 5, 1, 8, 30, 0).ToString(), Text(reply, "response/InDate"));
            Assert.Equal("12", Text(reply, "response/BedNO"));
            Assert.Equal("心内科", Text(reply, "response/DepartmentName"));
            // TotalCost sums visit 2's bill rows that have no rcpt_no: 100.5 + 50 = 150.5. The
            // receipted 999 and visit 1's 200 are left out.
            Assert.Equal("150.5", Text(reply, "response/TotalCost"));
            // PubCost is the open visit's total_payments, 1000.
            Assert.Equal("1000", Text(reply, "response/PubCost"));
            // The balance is visit 2's unused deposit minus TotalCost: 500 − 150.5 = 349.5. Adding
            // the visit-0 deposit of 300 or the used 700 would give another figure.
            Assert.Equal("349.5", Text(reply, "response/PrePayBalance"));
            Assert.Equal("110101198003150011", Text(reply, "response/IDCardNO"));
            Assert.Equal("医保", Text(reply, "response/PactName"));
        }

        [Fact]
        public void QueryInHospitalPatientInfoFailsForADischargedOrUnknownPatient()
        {
            InHospitalRows();

            // ZY004 exists but has no open stay, and ZY999 does not exist; both give the same
            // failure.
            foreach (string card in new[] { "ZY004", "ZY999" })
            {
                var reply = Plain(Service.QueryInHospitalPatientInfo, "<Request><CardNO>" + card + "</CardNO><CardTypeID>5</CardTypeID></Request>");
                Assert.Equal("-1", Text(reply, "response/ResultCode"));
                Assert.Equal("患者在院信息查询失败！", Text(reply, "response/ErrorMsg"));
            }
        }

        private static void RecordBookRows()
        {
            // Card K1 belongs to P3 and holds two unused outpatient prepayments (visit_id 0) of 3
            // and 10, a balance of 13.
            Sql("delete from pat_card_memo", "delete from medical_card_memo", "delete from prepayment_rcpt",
                "delete from outp_rcpt_master", "delete from outp_payments_money", "delete from outp_bill_items",
                "insert into pat_card_memo (card_no, patient_id, name, date_of_birth, identity, charge_type) values ('K1', 'P3', '王五', to_date('1990-01-01','yyyy-mm-dd'), '一般人员', '自费')",
                "insert into medical_card_memo (card_no, card_type, account_status) values ('K1', '门诊卡', '0')",
                "insert into prepayment_rcpt (patient_id, rcpt_no, card_no, amount, transact_date, visit_id, used_flag) values ('P3', 'Y1', 'K1', 3, to_date('2024-01-01','yyyy-mm-dd'), 0, '0')",
                "insert into prepayment_rcpt (patient_id, rcpt_no, card_no, amount, transact_date, visit_id, used_flag) values ('P3', 'Y2', 'K1', 10, to_date('2024-01-02','yyyy-mm-dd'), 0, '0')");
        }

        /// <summary>
        /// Builds a record-book purchase for one card and amount, paid with PayTypeID 2, with an
        /// empty RegDate and operator U9.
        /// </summary>
        private static string RecordBookRequest(string card, string amount) =>
            "<Request><TransCode>BL001</TransCode><CardNO>" + card + "</CardNO><CardTypeID>1</CardTypeID><RegDate></RegDate><UserID>U9</UserID>"
            + "<List><Item><Amount>" + amount + "</Amount><PayTypeID>2</PayTypeID></Item></List></Request>";

        [Fact]
        public void DoPurchaseMedicalRecordNOtePaysFromThePrepaymentsAndWritesTheReceipt()
        {
            RecordBookRows();

            var reply = Plain(Service.DoPurchaseMedicalRecordNOte, RecordBookRequest("K1", "5"));

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功购买病历本！", Text(reply, "response/ErrorMsg"));
            // Cost is the balance left after the purchase: 13 − 5 = 8.
            Assert.Equal("8", Text(reply, "response/Cost"));
            // Three rows end up marked used, one more than the two seeded deposits, while the new
            // balance row below stays unused.
            Assert.Equal("3", Scalar("select count(*) from prepayment_rcpt where used_flag = '1'"));
            // The remaining 8 is written as a fresh unused balance row on the same card, under the
            // request's operator.
            Assert.Equal("8", Scalar("select amount from prepayment_rcpt where transact_type = '结余' and used_flag = '0' and card_no = 'K1' and operator_no = 'U9'"));
            // The purchase itself is stored as a settlement row of −5 paid from prepayment.
            Assert.Equal("-5", Scalar("select amount from prepayment_rcpt where transact_type = '结算' and pay_way = '自预交金'"));
            // The receipt takes name and charge_type from the card record and totals the amount of
            // 5.
            string rcpt = Scalar("select rcpt_no from outp_rcpt_master where patient_id = 'P3' and name = '王五' and charge_type = '自费' and total_costs = 5");
            // Receipt numbers written by this purchase begin with ZA.
            Assert.StartsWith("ZA", rcpt);
            // The receipt's payment row records a payment of 5 from prepayment.
            Assert.Equal("自预交金", Scalar("select money_type from outp_payments_money where rcpt_no = '" + rcpt + "' and payment_amount = 5"));
            // The receipt's single bill line is the record book at 5.
            Assert.Equal("病历本", Scalar("select item_name from outp_bill_items where rcpt_no = '" + rcpt + "' and charges = 5"));
        }

        [Fact]
        public void DoPurchaseMedicalRecordNOteRefusesABadAmountAPoorCardOrAnUnknownCard()
        {
            RecordBookRows();

            // A zero amount is refused. Contains is used because the message may carry text around
            // the fixed phrase.
            var zero = Plain(Service.DoPurchaseMedicalRecordNOte, RecordBookRequest("K1", "0"));
            Assert.Equal("-1", Text(zero, "response/ResultCode"));
            Assert.Contains("金额必须大于零！", Text(zero, "response/ErrorMsg"));

            // 14 exceeds the card's balance of 3 + 10 = 13.
            var poor = Plain(Service.DoPurchaseMedicalRecordNOte, RecordBookRequest("K1", "14"));
            Assert.Equal("-1", Text(poor, "response/ResultCode"));
            Assert.Equal("卡余额不足！", Text(poor, "response/ErrorMsg"));

            // An unknown card gets the general purchase failure message.
            var unknown = Plain(Service.DoPurchaseMedicalRecordNOte, RecordBookRequest("K9", "5"));
            Assert.Equal("-1", Text(unknown, "response/ResultCode"));
            Assert.Equal("购买病历本失败！", Text(unknown, "response/ErrorMsg"));

            // None of the three refusals marked a deposit used or wrote a receipt.
            Assert.Equal("0", Scalar("select count(*) from prepayment_rcpt where used_flag = '1'"));
            Assert.Equal("0", Scalar("select count(*) from outp_rcpt_master"));
        }

        [Fact]
        public void QueryIntegralInfoAnswersWithEmptyScores()
        {
            // Nothing is seeded; the call answers success with an empty Scores field.
            var reply = Plain(Service.QueryIntegralInfo, "<request><TransCode>JF001</TransCode><CardNO>K1</CardNO><CardTypeID>7</CardTypeID><UserID>U1</UserID></request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("积分卡信息查询成功！", Text(reply, "response/ErrorMsg"));
            Assert.Equal("", Text(reply, "response/Scores"));
        }

        [Fact]
        public void PayPrintAnswersAnEmptyReceipt()
        {
            // The reprint of R1 answers success with an empty InvoicesId and one item, although no
            // receipt rows are seeded for it here.
            var reply = Plain(Service.pay_Print, "<request><TransCode>DY001</TransCode><InvoicesId>R1</InvoicesId><UserID>U1</UserID></request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("第三方凭条补打成功！", Text(reply, "response/ErrorMsg"));
            Assert.Equal("", Text(reply, "response/InvoicesId"));
            Assert.Equal(1, reply.SelectNodes("response/List/Item").Count);

            // An unclosed request makes the XML unparsable, and the reply is "-1" with a
            // system-error prefix.
            var bad = Plain(Service.pay_Print, "<request><TransCode>");
            Assert.Equal("-1", Text(bad, "response/ResultCode"));
            Assert.StartsWith("系统错误：", Text(bad, "response/ErrorMsg"));
        }
    }
}
