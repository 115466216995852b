/*
 * Exercises the kiosk's inpatient money calls: deposits, deposit records, settlement, daily fee
 * lists, print marking and fee detail. Most tests reseed the tables through Inpatient, which
 * deletes the rows and inserts a patient with one discharged and one current visit plus any extra
 * statements. Each test sends a built request string to a Service method through Plain and checks
 * the XML reply with Text. Scalar then reads the database back to prove what the call wrote. Bill
 * builds fee rows on the current visit, and PrePay, PayMode and Dates build the requests, so each
 * test only spells out the values it checks.
 */
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>The kiosk's inpatient deposit, settlement and fee-list methods (plain XML).</summary>
    public class InpatientPaymentTests : Caller
    {
        /// <summary>Patient P1 (住院号 Z001) in hospital on visit 2 since 2024-03-01; visit 1 discharged.</summary>
        private static void Inpatient(params string[] more)
        {
            // The deletes run before the inserts so every test starts from the same rows. Visit 2
            // has a null discharge date and visit 1 has one, which lets tests tell the current
            // visit from the discharged one.
            var all = new System.Collections.Generic.List<string> {
                "delete from pat_master_index", "delete from pat_visit", "delete from prepayment_rcpt",
                "delete from inp_bill_detail", "delete from inp_bill_detail_print",
                "insert into pat_master_index (patient_id, inp_no) values ('P1', 'Z001')",
                "insert into pat_visit (patient_id, visit_id, admission_date_time, discharge_date_time) values ('P1', 1, to_date('2023-01-01','yyyy-mm-dd'), to_date('2023-01-10','yyyy-mm-dd'))",
                "insert into pat_visit (patient_id, visit_id, admission_date_time, discharge_date_time) values ('P1', 2, to_date('2024-03-01 08:00:00','yyyy-mm-dd hh24:mi:ss'), null)" };
            // Extra statements run after the seed rows, so a test can change the seeded visit; the
            // refusal test uses this to discharge visit 2.
            all.AddRange(more);
            Sql(all.ToArray());
        }

        /// <summary>
        /// quotiety is taken as text so a test can pass the SQL literal null. Every row goes to
        /// patient P1, visit 2, with amount 1, spec 10ml and unit 支.
        /// </summary>
        private static string Bill(string code, string name, double price, string quotiety, double charges, string when)
        {
            return "insert into inp_bill_detail (patient_id, visit_id, item_code, item_name, item_spec, units, amount, item_price, price_quotiety, charges, billing_date_time) values ('P1', 2, '" + code + "', '" + name + "', '10ml', '支', 1, " + price + ", " + quotiety
                + ", " + charges + ", to_date('" + when + "','yyyy-mm-dd hh24:mi:ss'))";
        }

        private static string PrePay(string inpNo, string items)
        {
            // Builds a TransCode 2001 deposit request. items is the concatenated PayMode elements
            // placed inside List, and UserID ZZJ01 is what the service later stores as
            // operator_no.
            return "<Request><TransCode>2001</TransCode><InPatientID>" + inpNo + "</InPatientID><InPatientName>张三</InPatientName>"
                + "<OperatorNO></OperatorNO><OperDate></OperDate><TranNO>T1</TranNO><UserID>ZZJ01</UserID><List>" + items + "</List></Request>";
        }

        private static string PayMode(string type, string amount)
        {
            // type is the PayTypeID code; the deposit test shows 1 stored as 自银行卡 and 7 as 自微信.
            return "<PayMode><PayTypeID>" + type + "</PayTypeID><Amount>" + amount + "</Amount><OpenBank></OpenBank><OpenAccount></OpenAccount><POSTransNO></POSTransNO></PayMode>";
        }

        private static string Dates(string begin, string end)
        {
            // TransCode 2005 date-range request for Z001, shared by the day-list call and the
            // item-detail call.
            return "<Request><TransCode>2005</TransCode><InPatientID>Z001</InPatientID><BeginDate>" + begin + "</BeginDate><EndDate>" + end + "</EndDate><UserID>ZZJ01</UserID></Request>";
        }

        [Fact]
        public void DoPrePayInHospitalWritesEachPaymentAndReturnsTheBalance()
        {
            // Seeds an earlier unused deposit of 50 on visit 2, so the balance must include it.
            Inpatient("insert into prepayment_rcpt (patient_id, visit_id, rcpt_no, amount, pay_way, transact_type, transact_date, operator_no, used_flag) values ('P1', 2, 'R0', 50, '自现金', '交款', sysdate, 'X', '0')");

            var reply = Plain(Service.DoPrePayInHospital, PrePay("Z001", PayMode("1", "100") + PayMode("7", "20")));

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("住院押金充值成功！", Text(reply, "response/ErrorMsg"));
            // InBalance 170 is the seeded 50 plus the new payments 100 and 20.
            Assert.Equal("170", Text(reply, "response/InBalance"));
            string serial = Text(reply, "response/TranSerialNO");
            Assert.StartsWith("ZA", serial);
            Assert.Equal(8, serial.Length);
            // The serial belongs to the 20 payment, the later of the two PayModes, so the reply
            // carries the last receipt written.
            Assert.Equal("20", Scalar("select amount from prepayment_rcpt where rcpt_no = '" + serial + "'"));
            // The 100 row shows the stored fields: the bank-card pay way, visit 2 rather than the
            // discharged visit 1, the request UserID as operator, 交款, and used_flag 0.
            Assert.Equal("自银行卡|2|ZZJ01|交款|0", Scalar("select pay_way || '|' || visit_id || '|' || operator_no || '|' || transact_type || '|' || used_flag from prepayment_rcpt where amount = 100"));
            Assert.Equal("自微信", Scalar("select pay_way from prepayment_rcpt where amount = 20"));
        }

        [Fact]
        public void DoPrePayInHospitalRefusesPatientsNotInHospitalAndSkipsZeroAmounts()
        {
            // Discharging visit 2 leaves Z001 with no open visit. Z002 gets an open visit with no
            // dates and is used only for the zero-amount case.
            Inpatient("update pat_visit set discharge_date_time = sysdate where visit_id = 2",
                "insert into pat_master_index (patient_id, inp_no) values ('P2', 'Z002')",
                "insert into pat_visit (patient_id, visit_id) values ('P2', 1)");

            // A discharged patient and an unknown number get the same refusal text and no serial.
            foreach (string inpNo in new[] { "Z001", "Z999" })
            {
                var refused = Plain(Service.DoPrePayInHospital, PrePay(inpNo, PayMode("0", "100")));
                Assert.Equal("-1", Text(refused, "response/ResultCode"));
                Assert.Equal("住院押金充值失败[该患者出院或根据住院号未找到有效数据]！", Text(refused, "response/ErrorMsg"));
                Assert.Equal("", Text(refused, "response/TranSerialNO"));
            }

            // The amount-0 payment is skipped, and with nothing written the call answers -1.
            var zero = Plain(Service.DoPrePayInHospital, PrePay("Z002", PayMode("0", "0")));
            Assert.Equal("-1", Text(zero, "response/ResultCode"));
            Assert.Equal("", Text(zero, "response/TranSerialNO"));
            // No receipt rows exist at all, so neither refusal nor the skipped zero payment wrote
            // anything.
            Assert.Equal("0", Scalar("select count(*) from prepayment_rcpt"));
        }

        [Fact]
        public void QueryInHospitalPrePayRecordListsUnusedDepositsInTheDates()
        {
            // Only R1 should come back: R2 is marked used (used_flag 1) and R3 falls in April,
            // outside the March range.
            Inpatient("insert into prepayment_rcpt (patient_id, visit_id, rcpt_no, amount, pay_way, transact_type, transact_date, operator_no, used_flag) values ('P1', 2, 'R1', 100, '自微信', '交款', to_date('2024-03-05 10:20:30','yyyy-mm-dd hh24:mi:ss'), 'ZZJ01', '0')",
                "insert into prepayment_rcpt (patient_id, visit_id, rcpt_no, amount, pay_way, transact_type, transact_date, operator_no, used_flag) values ('P1', 2, 'R2', 30, '自现金', '交款', to_date('2024-03-06 09:00:00','yyyy-mm-dd hh24:mi:ss'), 'ZZJ01', '1')",
                "insert into prepayment_rcpt (patient_id, visit_id, rcpt_no, amount, pay_way, transact_type, transact_date, operator_no, used_flag) values ('P1', 2, 'R3', 40, '自现金', '交款', to_date('2024-04-01 09:00:00','yyyy-mm-dd hh24:mi:ss'), 'ZZJ01', '0')");
            string request = "<Request><TransCode>2002</TransCode><InPatientID>Z001</InPatientID><StartDate>2024-03-01</StartDate><EndDate>2024-03-31</EndDate><UserID>ZZJ01</UserID></Request>";

            var reply = Plain(Service.QueryInHospitalPrePayRecord, request);

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("押金明细查询成功！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, reply.SelectNodes("response/List/Item").Count);
            // InPatientNO joins patient_id and visit_id with an underscore.
            Assert.Equal("P1_2", Text(reply, "response/List/Item/InPatientNO"));
            Assert.Equal("R1", Text(reply, "response/List/Item/TranSerialNO"));
            Assert.Equal("100", Text(reply, "response/List/Item/PrePayCost"));
            Assert.Equal("自微信", Text(reply, "response/List/Item/PayWay"));
            Assert.Equal("0", Text(reply, "response/List/Item/IsBalance"));
            Assert.Equal("ZZJ01", Text(reply, "response/List/Item/OperatorNO"));
            Assert.Equal("2024-03-05 10:20:30", Text(reply, "response/List/Item/OperDate"));

            var none = Plain(Service.QueryInHospitalPrePayRecord, request.Replace("Z001", "Z999"));
            Assert.Equal("-1", Text(none, "response/ResultCode"));
            Assert.Equal("押金明细查询失败！", Text(none, "response/ErrorMsg"));
            Assert.Equal("", Text(none, "response/List/Item/InPatientNO"));
        }

        [Fact]
        public void QueryInHospitalPayRecordAnswersWithEmptyFields()
        {
            // No rows are seeded, yet the call answers success with empty cost and flow fields.
            var reply = Plain(Service.QueryInHospitalPayRecord,
                "<Request><TransCode>2003</TransCode><CardTypeID>1</CardTypeID><CardNO>C1</CardNO><PatientID>P1</PatientID><UserID>ZZJ01</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("住院结算信息查询成功！", Text(reply, "response/ErrorMsg"));
            Assert.Equal("", Text(reply, "response/TotalCost"));
            Assert.Equal("", Text(reply, "response/PactFlowNO"));
        }

        [Fact]
        public void DoPayInHospitalAnswersSuccess()
        {
            // The root element is lowercase request here, and the success reply carries an empty
            // serial.
            var reply = Plain(Service.DoPayInHospital,
                "<request><TransCode>2004</TransCode><CardTypeID>1</CardTypeID><CardNO>C1</CardNO><Password></Password><InPatientID>Z001</InPatientID>"
                + "<UserID>ZZJ01</UserID><List PayTypeID=\"1\" PayModeName=\"银行卡\" PayAmt=\"10\" PayNO=\"N1\" PayCardNO=\"N2\" /></request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("自助住院结算<诊疗卡>成功！", Text(reply, "response/ErrorMsg"));
            Assert.Equal("", Text(reply, "response/TranSerialNO"));
        }

        [Fact]
        public void QueryInHospitalPayRecordListSumsChargesByDay()
        {
            // Two bills fall on 2 March (10 and 5.5) and one on 3 March (20).
            Inpatient(Bill("A1", "青霉素", 5, "2", 10, "2024-03-02 10:00:00"), Bill("A2", "床位费", 5.5, "1", 5.5, "2024-03-02 23:00:00"),
                Bill("A3", "护理费", 20, "1", 20, "2024-03-03 09:00:00"));

            var reply = Plain(Service.QueryInHospitalPayRecordList, Dates("2024-03-01", "2024-03-31"));

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("住院费用信息列表获取成功！", Text(reply, "response/ErrorMsg"));
            var items = reply.SelectNodes("response/List/Item");
            Assert.Equal(2, items.Count);
            // Each day's item is dated at midnight and totals that day's charges, so 2 March gives
            // 10 + 5.5 = 15.5.
            Assert.Equal("2024-03-02 00:00:00", items[0]["FeeDate"].InnerText);
            Assert.Equal("15.5", items[0]["TotalCost"].InnerText);
            // OutReportPrint is 0 because no print record exists yet for that day.
            Assert.Equal("0", items[0]["OutReportPrint"].InnerText);
            Assert.Equal("2024-03-03 00:00:00", items[1]["FeeDate"].InnerText);
            Assert.Equal("20", items[1]["TotalCost"].InnerText);

            // A BeginDate of 2 March, after the 1 March admission day, answers -1 even though
            // bills exist inside the range.
            var admittedLater = Plain(Service.QueryInHospitalPayRecordList, Dates("2024-03-02", "2024-03-31"));
            Assert.Equal("-1", Text(admittedLater, "response/ResultCode"));
            Assert.Equal("住院费用信息列表获取失败！", Text(admittedLater, "response/ErrorMsg"));
            Assert.Equal("", Text(admittedLater, "response/List/Item/FeeDate"));
        }

        [Fact]
        public void UpdateInHospitaPayRecordlPrintStatusMarksTheListPrinted()
        {
            Inpatient(Bill("A1", "青霉素", 5, "2", 10, "2024-03-02 10:00:00"));

            var reply = Plain(Service.UpdateInHospitaPayRecordlPrintStatus,
                "<Request><TransCode>2007</TransCode><FeeDate>2024-03-02 00:00:00</FeeDate><InPatientID>Z001</InPatientID><UserID>ZZJ01</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功更新住院清单打印状态!", Text(reply, "response/ErrorMsg"));
            // The print row records patient P1, the request UserID as ibdp_print, and the billing
            // day taken from FeeDate.
            Assert.Equal("P1|ZZJ01|2024-03-02", Scalar("select patient_id || '|' || ibdp_print || '|' || to_char(billing_date_time, 'yyyy-mm-dd') from inp_bill_detail_print"));
            // ibdp_id is an 18-character key.
            Assert.Equal(18, Scalar("select ibdp_id from inp_bill_detail_print").Length);
            // Once the print record exists, the day list reports OutReportPrint 1 for that day.
            var list = Plain(Service.QueryInHospitalPayRecordList, Dates("2024-03-01", "2024-03-31"));
            Assert.Equal("1", Text(list, "response/List/Item/OutReportPrint"));
        }

        [Fact]
        public void QueryInHospitalPayRecordDetailListsTheDaysItems()
        {
            // A2 has a null price_quotiety, and A3 falls on 3 March, outside the one-day range.
            Inpatient(Bill("A1", "青霉素", 5, "2", 10, "2024-03-02 10:00:00"), Bill("A2", "床位费", 5.5, "null", 5.5, "2024-03-02 23:00:00"),
                Bill("A3", "护理费", 20, "1", 20, "2024-03-03 09:00:00"));

            var reply = Plain(Service.QueryInHospitalPayRecordDetail, Dates("2024-03-02", "2024-03-02"));

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("住院费用信息详细查询成功!", Text(reply, "response/ErrorMsg"));
            var items = reply.SelectNodes("response/List/Item");
            Assert.Equal(2, items.Count);
            Assert.Equal("A1", items[0]["ItemCode"].InnerText);
            Assert.Equal("青霉素", items[0]["ItemName"].InnerText);
            Assert.Equal("10ml", items[0]["Specification"].InnerText);
            Assert.Equal("支", items[0]["Unit"].InnerText);
            Assert.Equal("1", items[0]["Quantity"].InnerText);
            // Price 10 for A1 equals both item_price 5 × quotiety 2 and its charges. A2 with a
            // null quotiety still shows 5.5, so a null quotiety does not blank the price.
            Assert.Equal("10", items[0]["Price"].InnerText);
            Assert.Equal("10", items[0]["TotalCost"].InnerText);
            Assert.Equal("P1_2", items[0]["InPatientNO"].InnerText);
            // Here FeeDate keeps the time of day and uses a different date format from the day
            // list.
            Assert.Equal("2024/3/2 10:00:00", items[0]["FeeDate"].InnerText);
            Assert.Equal("5.5", items[1]["Price"].InnerText);
            Assert.Equal("5.5", items[1]["PubCost"].InnerText);

            // No bills fall on 4–5 March, so the detail call answers failure.
            var none = Plain(Service.QueryInHospitalPayRecordDetail, Dates("2024-03-04", "2024-03-05"));
            Assert.Equal("-1", Text(none, "response/ResultCode"));
            Assert.Equal("住院费用信息详细查询失败！", Text(none, "response/ErrorMsg"));
        }
    }
}
