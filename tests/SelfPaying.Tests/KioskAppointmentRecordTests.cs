/*
 * Checks the kiosk's outpatient booking records, blacklist answer, to-pay lists, registration
 * records, doctor time slots and booking without a card. Most tests empty the shared tables with
 * Clear, seed departments, staff, schedules, patients, prepayments or prescriptions with Sql, and
 * send a plain-XML request through Plain. They then check the reply and the rows left behind.
 * BookedVisit and AssertBookedItem serve both booking-record queries, which must return the same
 * single item whether the patient is found by PatientID or by ID card number. Schedule and the
 * Booking template drive DoNoCardPreReg, whose tests check the rows it writes and the order in
 * which it refuses a booking.
 */
using System;
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>The kiosk's plain-XML appointment records, blacklist, to-pay lists and booking without a card.</summary>
    public class KioskAppointmentRecordTests : Caller
    {
        /// <summary>
        /// Computed once for the class. The yyyy-MM-dd form matches the to_date masks in the seeds
        /// and the dates in the requests.
        /// </summary>
        private static readonly string Tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

        private static void Clear()
        {
            // Empties every table seeded in this class, so one test's rows cannot leak into the
            // next.
            Sql("delete from clinic_master", "delete from dept_dict", "delete from staff_dict", "delete from clinic_index",
                "delete from clinic_type_setting", "delete from price_list", "delete from pat_card_memo", "delete from prepayment_rcpt",
                "delete from outp_presc", "delete from outp_treat_rec", "delete from outp_presc_t", "delete from outp_orders_costs",
                "delete from clinic_for_regist", "delete from tb_registrationresolve");
        }

        /// <summary>A booked visit of patient P01 for tomorrow morning, with its department, doctor and fee.</summary>
        private static void BookedVisit()
        {
            // Visit 7 is the booking the queries should return. Visit 8 on the same day has
            // registration_status 4 and is expected to be left out. The fee 5 comes from
            // clinic_type_setting mapping the 专家 registration fee to price item P1.
            Sql("insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name, dept_code, input_code) values ('U01', '张医生', 'D01', 'ZYS')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '挂号费', 'P1')",
                "insert into price_list (item_code, price) values ('P1', 5)",
                "insert into pat_card_memo (patient_id, name, sex, date_of_birth, id_no, phone_number, charge_type) values ('P01', '李四', '男', to_date('1990-05-06','yyyy-mm-dd'), '110101199005060011', '13800000000', '自费')",
                "insert into clinic_master (visit_date, visit_no, clinic_label, visit_time_desc, serial_no, patient_id, clinic_type, visit_dept, doctor, other_fee, clinic_no, mode_code, registration_status) "
                + "values (to_date('" + Tomorrow + "','yyyy-mm-dd'), 7, '内科专家', '上午', 3, 'P01', '专家', 'D01', 'U01', 1.5, 'R0007', 'Z', 0)",
                "insert into clinic_master (visit_date, visit_no, patient_id, clinic_no, mode_code, registration_status) "
                + "values (to_date('" + Tomorrow + "','yyyy-mm-dd'), 8, 'P01', 'R0008', 'Z', 4)");
        }

        private static void AssertBookedItem(System.Xml.XmlDocument reply)
        {
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("预约挂号查询成功！", Text(reply, "response/ErrorMsg"));
            // A single item proves visit 8, with status 4, is excluded.
            Assert.Single(reply.SelectNodes("response/List/Item"));
            Assert.Equal("内科", Text(reply, "response/List/Item/DepartmentName"));
            // ScheduleID is the visit's serial_no 3.
            Assert.Equal("3", Text(reply, "response/List/Item/ScheduleID"));
            // BookDate is tomorrow's DateTime in its default ToString form, time included.
            Assert.Equal(DateTime.Today.AddDays(1).ToString(), Text(reply, "response/List/Item/BookDate"));
            Assert.Equal("上午", Text(reply, "response/List/Item/Noon"));
            Assert.Equal("张医生", Text(reply, "response/List/Item/DoctorName"));
            Assert.Equal("专家", Text(reply, "response/List/Item/RegLevelName"));
            // RegCost 5 is price P1. DiagCost is 0.00 because 专家 has no 诊疗费 row in this seed.
            // OtherCost is the visit's other_fee 1.5.
            Assert.Equal("5", Text(reply, "response/List/Item/RegCost"));
            Assert.Equal("0.00", Text(reply, "response/List/Item/DiagCost"));
            Assert.Equal("1.5", Text(reply, "response/List/Item/OtherCost"));
            // 上午 is reported as 07:00-12:00.
            Assert.Equal("07:00-12:00", Text(reply, "response/List/Item/ClinicTime"));
            Assert.Equal("R0007", Text(reply, "response/List/Item/RegFlow"));
        }

        [Fact]
        public void QueryPreRegRecordListsThePatientsBookedVisits()
        {
            Clear();
            BookedVisit();
            var reply = Plain(Service.QueryPreRegRecord, "<Request><TransCode>3010</TransCode><PatientID>P01</PatientID><StartDate>"
                + DateTime.Today.ToString("yyyy-MM-dd") + "</StartDate><EndDate>" + Tomorrow + "</EndDate><UserID>001</UserID></Request>");
            AssertBookedItem(reply);
        }

        [Fact]
        public void QueryNoCardPreRegRecordFindsTheBookingsByIdNumber()
        {
            Clear();
            BookedVisit();
            // CardID carries the ID number stored in pat_card_memo, which must lead back to the
            // same patient P01.
            var reply = Plain(Service.QueryNoCardPreRegRecord, "<Request><TransCode>3030</TransCode><CardID>110101199005060011</CardID><StartDate>"
                + DateTime.Today.ToString("yyyy-MM-dd") + "</StartDate><EndDate>" + Tomorrow + "</EndDate><UserID>001</UserID></Request>");
            AssertBookedItem(reply);
        }

        [Fact]
        public void GetHMDAnswersTheBlacklistMessage()
        {
            // No rows are seeded; the reply is still code 0 with the blacklist message.
            var reply = Plain(Service.GetHMD, "<request><TransCode>3000</TransCode><PatientID>P01</PatientID><UserID>001</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("您是黑名单患者，不允许预约挂号！", Text(reply, "response/ErrorMsg"));
        }

        [Fact]
        public void QueryToPayRegListSumsTheUnpaidPrescriptionsAndTreatments()
        {
            Clear();
            // Seeds three unpaid rows (charge_indicator 0) of 10.454, 2 and 3.5, plus a paid
            // prescription of 100 that must not count.
            Sql("insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name) values ('U01', '张医生')",
                "insert into clinic_master (visit_date, visit_no, patient_id, clinic_no, charge_type, visit_dept, doctor, registering_date) "
                + "values (to_date('2024-03-05','yyyy-mm-dd'), 7, 'P01', 'R0007', '自费', 'D01', 'U01', to_date('2024-03-05 08:30:00','yyyy-mm-dd hh24:mi:ss'))",
                "insert into outp_presc (visit_date, visit_no, charge_indicator, charges) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 0, 10.454)",
                "insert into outp_presc (visit_date, visit_no, charge_indicator, charges) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 0, 2)",
                "insert into outp_presc (visit_date, visit_no, charge_indicator, charges) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 100)",
                "insert into outp_treat_rec (visit_date, visit_no, charge_indicator, charges) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 0, 3.5)");

            var reply = Plain(Service.QueryToPayRegList, "<Request><TransCode>3050</TransCode><PatientID>P01</PatientID><UserID>001</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Single(reply.SelectNodes("response/List/Item"));
            Assert.Equal("R0007", Text(reply, "response/List/Item/RegFlow"));
            // Charge type 自费 is reported as PactCode 01.
            Assert.Equal("01", Text(reply, "response/List/Item/PactCode"));
            Assert.Equal("D01", Text(reply, "response/List/Item/DepartmentID"));
            Assert.Equal("内科", Text(reply, "response/List/Item/DepartmentName"));
            Assert.Equal("U01", Text(reply, "response/List/Item/DoctorID"));
            Assert.Equal("张医生", Text(reply, "response/List/Item/DoctorName"));
            Assert.Equal("2024-03-05 08:30:00", Text(reply, "response/List/Item/SeeTime"));
            // 10.454 + 2 + 3.5 = 15.954, reported to two places as 15.95; the paid 100 is left
            // out.
            Assert.Equal("15.95", Text(reply, "response/List/Item/TotalCost"));
        }

        [Fact]
        public void QueryToPayListSumsTheUnpaidPrescriptionCosts()
        {
            Clear();
            // Prescription 901 has two orders, and the costs match them on serial_no and order_no.
            // The class C costs 12.5 and 3 count; the class A cost of 40 on order 2 does not.
            Sql("insert into pat_card_memo (patient_id, name, sex, date_of_birth, id_no, phone_number, charge_type) values ('P01', '李四', '男', to_date('1990-05-06','yyyy-mm-dd'), '110101199005060011', '13800000000', '自费')",
                "insert into clinic_master (visit_date, visit_no, patient_id, clinic_no, charge_type) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 'P01', 'R0007', '自费')",
                "insert into outp_presc_t (visit_date, visit_no, serial_no, order_no, presc_no, drug_code, charge_indicator) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 1, 901, 'X1', 0)",
                "insert into outp_presc_t (visit_date, visit_no, serial_no, order_no, presc_no, drug_code, charge_indicator) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 2, 901, 'X2', 0)",
                "insert into outp_orders_costs (visit_date, visit_no, serial_no, order_no, item_class, item_code, charges, ordered_by_dept, ordered_by_doctor) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 1, 'C', 'X1', 12.5, 'D01', 'U01')",
                "insert into outp_orders_costs (visit_date, visit_no, serial_no, order_no, item_class, item_code, charges, ordered_by_dept, ordered_by_doctor) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 2, 'C', 'X2', 3, 'D01', 'U01')",
                "insert into outp_orders_costs (visit_date, visit_no, serial_no, order_no, item_class, item_code, charges, ordered_by_dept, ordered_by_doctor) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 2, 'A', 'X2', 40, 'D01', 'U01')");

            var reply = Plain(Service.QueryToPayList, "<Request><TransCode>3060</TransCode><RegisterNO>R0007</RegisterNO><PatientID>P01</PatientID><UserID>001</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("李四", Text(reply, "response/List/Item/PatientName"));
            // Sex comes back as the stored text 男 and the birthday as yyyy-MM-dd.
            Assert.Equal("男", Text(reply, "response/List/Item/PatientSexID"));
            Assert.Equal("1990-05-06", Text(reply, "response/List/Item/Birthday"));
            Assert.Equal("901", Text(reply, "response/List/Item/RecipeSEQ"));
            Assert.Equal("U01", Text(reply, "response/List/Item/DoctorID"));
            Assert.Equal("D01", Text(reply, "response/List/Item/DeptID"));
            Assert.Equal("110101199005060011", Text(reply, "response/List/Item/IDCardNO"));
            Assert.Equal("13800000000", Text(reply, "response/List/Item/TEL"));
            Assert.Equal("2024-03-05", Text(reply, "response/List/Item/PresDate"));
            Assert.Equal("自费", Text(reply, "response/List/Item/MedicalType"));
            // 15.5 = 12.5 + 3, with the class A 40 left out.
            Assert.Equal("15.5", Text(reply, "response/List/Item/Fee"));
        }

        [Fact]
        public void QueryToPayListGivesEachPrescriptionOfAPatientWithoutACardMemo()
        {
            Clear();
            // P02 has no pat_card_memo row and two separate prescriptions, 901 and 902.
            Sql("insert into clinic_master (visit_date, visit_no, patient_id, clinic_no, charge_type) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 'P02', 'R0007', '自费')",
                "insert into outp_presc_t (visit_date, visit_no, serial_no, order_no, presc_no, drug_code, charge_indicator) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 1, 901, 'X1', 0)",
                "insert into outp_presc_t (visit_date, visit_no, serial_no, order_no, presc_no, drug_code, charge_indicator) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 2, 902, 'X2', 0)",
                "insert into outp_orders_costs (visit_date, visit_no, serial_no, order_no, item_class, item_code, charges) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 1, 'C', 'X1', 12.5)",
                "insert into outp_orders_costs (visit_date, visit_no, serial_no, order_no, item_class, item_code, charges) values (to_date('2024-03-05','yyyy-mm-dd'), 7, 1, 2, 'C', 'X2', 3)");

            var reply = Plain(Service.QueryToPayList, "<Request><TransCode>3060</TransCode><RegisterNO>R0007</RegisterNO><PatientID>P02</PatientID><UserID>001</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            // Each prescription number gets its own item carrying only its own cost.
            Assert.Equal(2, reply.SelectNodes("response/List/Item").Count);
            Assert.Equal("12.5", Text(reply, "response/List/Item[RecipeSEQ='901']/Fee"));
            Assert.Equal("3", Text(reply, "response/List/Item[RecipeSEQ='902']/Fee"));
        }

        [Fact]
        public void QueryRegRecordListsTheRegistrationsInTheDateRange()
        {
            Clear();
            // Card C1 has two unused prepayments (100 and 20.5) and one used one (7). Visit R0009,
            // registered on 7 March, falls outside the range.
            Sql("insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type, clinic_position) values ('内科专家', 'D01', 'U01', '专家', '门诊二楼')",
                "insert into staff_dict (user_name, name, dept_code) values ('U01', '张医生', 'D01')",
                "insert into prepayment_rcpt (patient_id, card_no, amount, used_flag, visit_id) values ('P01', 'C1', 100, '0', 0)",
                "insert into prepayment_rcpt (patient_id, card_no, amount, used_flag, visit_id) values ('P01', 'C1', 20.5, '0', 0)",
                "insert into prepayment_rcpt (patient_id, card_no, amount, used_flag, visit_id) values ('P01', 'C1', 7, '1', 0)",
                "insert into clinic_master (visit_date, visit_no, clinic_label, serial_no, patient_id, name, sex, age, clinic_type, charge_type, visit_dept, doctor, "
                + "registering_date, clinic_no, pay_way, registration_status) values (to_date('2024-03-05','yyyy-mm-dd'), 7, '内科专家', 3, 'P01', '李四', '男', 33, "
                + "'专家', '自费', 'D01', 'U01', to_date('2024-03-05 08:30:00','yyyy-mm-dd hh24:mi:ss'), 'R0007', '线上', 1)",
                "insert into clinic_master (patient_id, registering_date, clinic_no, registration_status) values ('P01', to_date('2024-03-07 08:30:00','yyyy-mm-dd hh24:mi:ss'), 'R0009', 1)");

            var reply = Plain(Service.QueryRegRecord, "<Request><TransCode>3070</TransCode><PatientID>P01</PatientID><StartDate>2024-03-01</StartDate><EndDate>2024-03-05</EndDate><UserID>001</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功查询挂号记录！", Text(reply, "response/ErrorMsg"));
            Assert.Single(reply.SelectNodes("response/List/Item"));
            Assert.Equal("R0007", Text(reply, "response/List/Item/RegFlow"));
            Assert.Equal("专家", Text(reply, "response/List/Item/RegType"));
            // RegTime is registering_date in its default DateTime.ToString form.
            Assert.Equal(new DateTime(2024, 3, 5, 8, 30, 0).ToString(), Text(reply, "response/List/Item/RegTime"));
            Assert.Equal("3", Text(reply, "response/List/Item/SeeNO"));
            Assert.Equal("李四", Text(reply, "response/List/Item/PatientName"));
            Assert.Equal("33", Text(reply, "response/List/Item/PatientAge"));
            // FeeItem is the clinic label, and DepartmentName is the clinic_position rather than
            // the department name.
            Assert.Equal("内科专家", Text(reply, "response/List/Item/FeeItem"));
            Assert.Equal("门诊二楼", Text(reply, "response/List/Item/DepartmentName"));
            Assert.Equal("U01", Text(reply, "response/List/Item/DoctorID"));
            Assert.Equal("张医生", Text(reply, "response/List/Item/DoctorName"));
            // 120.5 = 100 + 20.5, the unused prepayments; the used 7 is left out.
            Assert.Equal("120.5", Text(reply, "response/List/Item/TotalCost"));
            Assert.Equal("线上", Text(reply, "response/List/Item/PayTypeName"));
        }

        [Fact]
        public void QueryPreRegDoctorListSumsTheLimitsPerTimeOfDay()
        {
            Clear();
            // Seeds two morning rows for two labels in D01 and one afternoon row with a null
            // registration limit.
            Sql("insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科专家', 'D01', 'U01', '专家')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科普通', 'D01', 'U02', '普通')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc, registration_limits, appointment_limits, current_no, registration_num, appointment_num) values (to_date('" + Tomorrow + "','yyyy-mm-dd'), '内科专家', '上午', 10, 5, 0, 1, 1)",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc, registration_limits, appointment_limits, current_no, registration_num, appointment_num) values (to_date('" + Tomorrow + "','yyyy-mm-dd'), '内科普通', '上午', 20, 4, 2, 1, 1)",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc, registration_limits, appointment_limits, current_no, registration_num, appointment_num) values (to_date('" + Tomorrow + "','yyyy-mm-dd'), '内科专家', '下午', null, 0, 0, 0, 0)");

            var reply = Plain(Service.QueryPreRegDoctorList, "<Request><TransCode>3020</TransCode><Date>" + Tomorrow + "</Date><DepartmentID>D01</DepartmentID><UserID>001</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal(2, reply.SelectNodes("response/List/Item").Count);
            // The morning limits add up across both rows: (10 + 5) + (20 + 4) = 39.
            Assert.Equal("39", Text(reply, "response/List/Item[TimeRange='07:00-12:00']/RegLimits"));
            Assert.Equal("38", Text(reply, "response/List/Item[TimeRange='07:00-12:00']/RemainNum"));
            // The afternoon row, with registration_limits null and appointment_limits 0, is
            // reported as 1000.
            Assert.Equal("1000", Text(reply, "response/List/Item[TimeRange='14:00-17:00']/RegLimits"));
        }

        /// <summary>
        /// The placeholders are date, clinic label and patient ID. The time of day is fixed at 上午,
        /// and UserID K01 is what ends up as the visit's operator.
        /// </summary>
        private const string Booking = "<Request><TransCode>3031</TransCode><Date>{0}</Date><Label>{1}</Label><Desc>上午</Desc><PatientID>{2}</PatientID>"
            + "<CardTypeID>1</CardTypeID><CardNO>C1</CardNO><Password>123</Password><DoctorID></DoctorID><UserID>K01</UserID><TimeRange></TimeRange></Request>";

        private static void Schedule(string day, string limits)
        {
            // limits fills the last five columns in order: registration_limits,
            // appointment_limits, current_no, registration_num, appointment_num. The fees are 5
            // for registration plus 10.5 for diagnosis, and P01 has an unused prepayment of 30 on
            // card C1.
            Sql("insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name, dept_code, input_code) values ('U01', '张医生', 'D01', 'ZYS')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type, clinic_position) values ('内科专家', 'D01', 'U01', '专家', '门诊二楼')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '挂号费', 'P1')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '诊疗费', 'P2')",
                "insert into price_list (item_code, price) values ('P1', 5)",
                "insert into price_list (item_code, price) values ('P2', 10.5)",
                "insert into pat_card_memo (patient_id, name, sex, date_of_birth, id_no, phone_number, charge_type) values ('P01', '李四', '男', to_date('1990-05-06','yyyy-mm-dd'), '110101199005060011', '13800000000', '自费')",
                "insert into prepayment_rcpt (patient_id, card_no, amount, used_flag, visit_id) values ('P01', 'C1', 30, '0', 0)",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc, registration_limits, appointment_limits, current_no, registration_num, appointment_num) values (to_date('" + day + "','yyyy-mm-dd'), '内科专家', '上午', " + limits + ")");
        }

        [Fact]
        public void DoNoCardPreRegBooksTheVisitAndCountsTheAppointment()
        {
            Clear();
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // Limits are 10 and 5, current_no is 4, and one registration and two appointments are
            // already made.
            Schedule(today, "10, 5, 4, 1, 2");

            var reply = Plain(Service.DoNoCardPreReg, string.Format(Booking, today, "内科专家", "P01"));

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("挂号成功！", Text(reply, "response/ErrorMsg"));
            string visitNo = Scalar("select visit_no from clinic_master");
            // The clinic number is today's yyyyMMdd followed by visit_no left-padded to four
            // digits, so visit 12 ends in 0012.
            string clinicNo = DateTime.Today.ToString("yyyyMMdd") + visitNo.PadLeft(4, '0');
            Assert.Equal(clinicNo, Text(reply, "response/RegFlow"));
            Assert.Equal(clinicNo, Text(reply, "response/TranSerialNO"));
            Assert.Equal("日期：" + DateTime.Today.ToString() + " 时段：上午", Text(reply, "response/SeeTime"));
            // SeeNO 4 matches the schedule's current_no 4.
            Assert.Equal("4", Text(reply, "response/SeeNO"));
            Assert.Equal("专家", Text(reply, "response/RegType"));
            Assert.Equal("李四", Text(reply, "response/PatientName"));
            Assert.Equal("自费", Text(reply, "response/FeeType"));
            Assert.Equal("门诊二楼", Text(reply, "response/DepartmentName"));
            // DoctorID is the staff input_code ZYS, not the user name U01.
            Assert.Equal("ZYS", Text(reply, "response/DoctorID"));
            Assert.Equal("张医生", Text(reply, "response/DoctorName"));
            // Balance is the unused prepayment of 30.
            Assert.Equal("30", Text(reply, "response/Balance"));

            // clinic_charge 15.5 = regist_fee 5 + clinic_fee 10.5. The age is whole years since
            // the birth date, one less while this year's birthday is still ahead. The operator is
            // the request's UserID.
            Assert.Equal("15.5|5|10.5|Z|0|1|" + (DateTime.Today.Year - 1990 - (DateTime.Today < new DateTime(DateTime.Today.Year, 5, 6) ? 1 : 0)) + "|K01", Scalar("select clinic_charge||'|'||regist_fee||'|'||clinic_fee||'|'||mode_code||'|'||registration_status"
                + "||'|'||serial_no_actual||'|'||age||'|'||operator from clinic_master"));
            // appointment_num goes from 2 to 3.
            Assert.Equal("3", Scalar("select appointment_num from clinic_for_regist"));
            // The resolve row's time text is 7:00-12:00, without the leading zero used in
            // ClinicTime.
            Assert.Equal("7:00-12:00|" + visitNo, Scalar("select visit_text||'|'||visit_no from tb_registrationresolve"));
        }

        [Fact]
        public void DoNoCardPreRegBooksAScheduleWithNoCountsYet()
        {
            Clear();
            // Both registration_num and appointment_num are null here.
            Schedule(Tomorrow, "10, 5, 4, null, null");
            Assert.Equal("0", Text(Plain(Service.DoNoCardPreReg, string.Format(Booking, Tomorrow, "内科专家", "P01")), "response/ResultCode"));
            // A null appointment count is taken as 0, so the booking leaves it at 1.
            Assert.Equal("1", Scalar("select appointment_num from clinic_for_regist"));
        }

        [Fact]
        public void DoNoCardPreRegRefusesWhatTheScheduleOrPatientForbids()
        {
            Func<string, string, string> book = (label, patient) =>
                Text(Plain(Service.DoNoCardPreReg, string.Format(Booking, Tomorrow, label, patient)), "response/ErrorMsg");

            Clear();
            // appointment_num 5 already equals appointment_limits 5.
            Schedule(Tomorrow, "10, 5, 0, 1, 5");
            // An unknown label gets the department message, and an unknown patient the patient
            // message.
            Assert.Equal("未查询到有效科室，不允许挂号！", book("无此号别", "P01"));
            Assert.Equal("没有查询到患者信息，不允许挂号！", book("内科专家", "P99"));
            // With label and patient both valid, the full appointment quota refuses the booking.
            Assert.Equal("超出该排班预约数目，不允许挂号！", book("内科专家", "P01"));

            // registration_num 10 now reaches registration_limits 10 while appointments are still
            // full. The registration-limit message is the one returned, so that check comes before
            // the appointment check.
            Sql("update clinic_for_regist set registration_num = 10");
            Assert.Equal("当前已经超过限号了，不允许继续挂号！", book("内科专家", "P01"));

            // The counts are back under the registration limit, but the schedule is now afternoon
            // while the request asks for 上午. No schedule matches, so the generic failure is
            // returned.
            Sql("update clinic_for_regist set registration_num = 1, time_desc = '下午'");
            Assert.Equal("预约挂号失败！", book("内科专家", "P01"));

            // None of the refused calls wrote a visit row or a resolve row.
            Assert.Equal("0", Scalar("select count(*) from clinic_master"));
            Assert.Equal("0", Scalar("select count(*) from tb_registrationresolve"));
        }

        [Fact]
        public void QueriesAnswerFailureWhenNoRowsMatch()
        {
            Clear();
            // Shared request tail for the two date-range queries that take a PatientID.
            string range = "<PatientID>P01</PatientID><StartDate>2024-03-01</StartDate><EndDate>2024-03-05</EndDate><UserID>001</UserID></Request>";

            var pre = Plain(Service.QueryPreRegRecord, "<Request><TransCode>3010</TransCode>" + range);
            Assert.Equal("-1", Text(pre, "response/ResultCode"));
            Assert.Equal("预约挂号查询失败！", Text(pre, "response/ErrorMsg"));

            var noCard = Plain(Service.QueryNoCardPreRegRecord, "<Request><TransCode>3030</TransCode><CardID>X</CardID><StartDate>2024-03-01</StartDate><EndDate>2024-03-05</EndDate></Request>");
            Assert.Equal("预约挂号查询失败！", Text(noCard, "response/ErrorMsg"));

            var reg = Plain(Service.QueryRegRecord, "<Request><TransCode>3070</TransCode>" + range);
            Assert.Equal("查询挂号记录失败！", Text(reg, "response/ErrorMsg"));

            var toPay = Plain(Service.QueryToPayRegList, "<Request><TransCode>3050</TransCode><PatientID>P01</PatientID></Request>");
            Assert.Equal("查询待缴费挂号列表信息失败！", Text(toPay, "response/ErrorMsg"));

            // Besides code -1, the doctor list answers with no Item elements at all.
            var doctors = Plain(Service.QueryPreRegDoctorList, "<Request><TransCode>3020</TransCode><Date>" + Tomorrow + "</Date><DepartmentID>D01</DepartmentID></Request>");
            Assert.Equal("-1", Text(doctors, "response/ResultCode"));
            Assert.Equal("查询预约时间段列表失败！", Text(doctors, "response/ErrorMsg"));
            Assert.Empty(doctors.SelectNodes("response/List/Item"));
        }
    }
}
