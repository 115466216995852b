/*
 * Checks the kiosk's registration calls (doctor list, booking and cancelling a number, same-day
 * registration, and paying for a booked number) by seeding tables, sending an XML request and
 * reading the reply and the rows written. Each fact starts from the Clinic helper, which empties
 * every table these calls touch, so tests do not depend on one another's rows. The request
 * builders vary only the fields a case needs. Counter columns in clinic_for_regist and
 * prepayment_rcpt rows are checked after each call so that a refused request can be shown to have
 * written nothing.
 */
using System;
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>The kiosk's registration methods: register, DoReg, PayPreReg, QueryDoctorList.</summary>
    public class RegistrationTests : Caller
    {
        /// <summary>
        /// Both dates are fixed once when the class loads, so every request and seeded row in a run
        /// shares the same day.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");
        private static readonly string Tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");

        /// <summary>Empties every table these jobs read, then fills the clinic label 内科专家 (D01, doctor U01, 专家:
        /// 挂号费 5 + 诊疗费 3) and its morning schedule on the given day.</summary>
        private static void Clinic(string day, int regLimit, int appLimit, int currentNo, string timeDesc = "上午")
        {
            // Deleting before inserting keeps each fact independent, since the seed and the
            // assertions such as count(*) and single-row scalars assume these are the only rows;
            // registration_num 2 and appointment_num 1 are seeded as fixed counters.
            Sql("delete from clinic_for_regist", "delete from clinic_index", "delete from dept_dict", "delete from staff_dict",
                "delete from clinic_type_setting", "delete from price_list", "delete from clinic_master", "delete from clinic_master_ly",
                "delete from clinic_for_regist_ls", "delete from pat_master_index", "delete from pat_card_memo", "delete from outp_wait_queue",
                "delete from outp_counsel_patient_source", "delete from tb_registrationresolve", "delete from prepayment_rcpt",
                "insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name, title, dept_code, input_code) values ('U01', '张医生', '主任医师', 'D01', 'ZYS')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type, clinic_position) values ('内科专家', 'D01', 'U01', '专家', '门诊二楼')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '挂号费', 'P1')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '诊疗费', 'P2')",
                "insert into price_list (item_code, price, units) values ('P1', 5, '次')",
                "insert into price_list (item_code, price, units) values ('P2', 3, '次')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc, registration_limits, appointment_limits, current_no, registration_num, appointment_num) values (to_date('" + day + "','yyyy-mm-dd'), '内科专家', '" + timeDesc + "', "
                    + regLimit + ", " + appLimit + ", " + currentNo + ", 2, 1)");
        }

        /// <summary>
        /// regState "0" asks to book and "1" asks to cancel the booking named by oldPlatNum; the
        /// date is always tomorrow, the day the Register tests schedule.
        /// </summary>
        private static string Register(string regState, string platNum, string oldPlatNum, string hisRegisterCode = "H1")
        {
            return "<root><input><info><ResidentInfo><name>李四</name><sex>男</sex><id>110101199003071234</id><phone>13800000000</phone>"
                + "<nation>汉</nation></ResidentInfo><channelCode>C1</channelCode><holderNum>110101199003071234</holderNum>"
                + "<hisRegisterCode>" + hisRegisterCode + "</hisRegisterCode><platCode>PT</platCode><platNum>" + platNum + "</platNum>"
                + "<channelNum>CH1</channelNum><regState>" + regState + "</regState><date>" + Tomorrow + "</date><timeSegment/><detailTime/>"
                + "<oldPlatNum>" + oldPlatNum + "</oldPlatNum><oldChannelNum>CH0</oldChannelNum></info></input></root>";
        }

        /// <summary>
        /// Pays with one PayTypeID 2 item whose amount the caller chooses, so a test can pay the
        /// full 5 + 3 = 8, only part of it, or exactly one fee.
        /// </summary>
        private static string DoRegRequest(string patientId, string amount)
        {
            return "<Request><TransCode>01</TransCode><Date>" + Today + "</Date><Lable>内科专家</Lable><Desc>上午</Desc>"
                + "<PatientID>" + patientId + "</PatientID><CardTypeID>0</CardTypeID><CardNO>C1</CardNO><Password>123</Password>"
                + "<DeptID>D01</DeptID><DoctorID>U01</DoctorID><UserID>K01</UserID>"
                + "<List><Item><Amount>" + amount + "</Amount><PayTypeID>2</PayTypeID></Item></List></Request>";
        }

        /// <summary>
        /// The date defaults to today at 09:00:00, inside the morning shift; a caller can pass
        /// another layout to test how the date is parsed.
        /// </summary>
        private static string PayPreRegRequest(string regFlow, string amount, string date = null)
        {
            return "<Request><TransCode>01</TransCode><Date>" + (date ?? Today + " 09:00:00") + "</Date><PatientID>P01</PatientID><CardTypeID>0</CardTypeID>"
                + "<CardNO>C1</CardNO><Password>123</Password><RegFlow>" + regFlow + "</RegFlow><DoctorID>U01</DoctorID><UserID>K01</UserID>"
                + "<List><Item><Amount>" + amount + "</Amount><PayTypeID>2</PayTypeID></Item></List></Request>";
        }

        /// <summary>
        /// Seeds patient P01 as 自费 with one unused prepayment receipt R0 on card C1, whose amount
        /// is the balance the pay calls draw from.
        /// </summary>
        private static void Patient(decimal prepaid)
        {
            Sql("insert into pat_card_memo (patient_id, name, sex, date_of_birth, charge_type) values ('P01', '王五', '女', to_date('1980-06-01','yyyy-mm-dd'), '自费')",
                "insert into prepayment_rcpt (patient_id, rcpt_no, amount, transact_date, visit_id, used_flag, card_no) values ('P01', 'R0', "
                    + prepaid + ", sysdate, 0, '0', 'C1')");
        }

        [Fact]
        public void QueryDoctorListListsTheShiftWithQuotaAndFees()
        {
            // Limits 10 and 5 with current number 4 on today's morning shift.
            Clinic(Today, 10, 5, 4);
            string request = "<Request><TransCode>302</TransCode><Date>" + Today + "</Date><RegTypeID>专家</RegTypeID>"
                + "<RegScheduleCode>2</RegScheduleCode><DepartmentID>D01</DepartmentID><UserID>K01</UserID></Request>";

            // RegScheduleCode 2 selects the morning shift that Clinic seeds.
            var reply = Plain(Service.QueryDoctorList, request);

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("U01", Text(reply, "response/List/Item/DoctorID"));
            Assert.Equal("张医生", Text(reply, "response/List/Item/DoctorName"));
            Assert.Equal("内科专家", Text(reply, "response/List/Item/FeeType"));
            Assert.Equal("上午(7:00-12:00)", Text(reply, "response/List/Item/ScheduleTime"));
            // RegCount 15 is the two seeded limits added, 10 + 5.
            Assert.Equal("15", Text(reply, "response/List/Item/RegCount"));
            Assert.Equal("12", Text(reply, "response/List/Item/LimitCount"));
            Assert.Equal("主任医师", Text(reply, "response/List/Item/DoctorLevel"));
            // TotalCost 8 sums the two 专家 charge items, 挂号费 5 and 诊疗费 3, and List1 holds one Item1
            // per charge item.
            Assert.Equal("8", Text(reply, "response/List/Item/TotalCost"));
            Assert.Equal(2, reply.SelectNodes("response/List/Item/List1/Item1").Count);
            Assert.Equal("次", Text(reply, "response/List/Item/List1/Item1/Unit"));
        }

        [Fact]
        public void QueryDoctorListFailsWithTheEmptyLayout()
        {
            Clinic(Today, 10, 5, 4);
            // Tomorrow has no schedule row, so the reply carries ResultCode -1 with an empty item
            // instead of the shift.
            string none = "<Request><Date>" + Tomorrow + "</Date><DepartmentID>D01</DepartmentID></Request>";
            var empty = Plain(Service.QueryDoctorList, none);
            Assert.Equal("-1", Text(empty, "response/ResultCode"));
            Assert.Equal("查询医生列表失败！", Text(empty, "response/ErrorMsg"));
            Assert.Equal("", Text(empty, "response/List/Item/DoctorID"));

            // another shift (下午 = 4) finds nothing; a shift code that is not a number throws
            var otherShift = Plain(Service.QueryDoctorList, "<Request><Date>" + Today + "</Date><RegScheduleCode>4</RegScheduleCode><DepartmentID>D01</DepartmentID></Request>");
            Assert.Equal("-1", Text(otherShift, "response/ResultCode"));
            // A non-numeric shift code reaches the service's error path, whose message begins with
            // 系统错误.
            var bad = Plain(Service.QueryDoctorList, "<Request><Date>" + Today + "</Date><RegScheduleCode>x</RegScheduleCode><DepartmentID>D01</DepartmentID></Request>");
            Assert.Equal("-1", Text(bad, "response/ResultCode"));
            Assert.StartsWith("系统错误：", Text(bad, "response/ErrorMsg"));
            Assert.Equal("", Text(bad, "response/List/Item/FeeType"));
        }

        [Fact]
        public void RegisterLocksThenUnlocksANumber()
        {
            Clinic(Tomorrow, 10, 5, 4);
            // clinic_for_regist_ls maps the hisRegisterCode H1 to a "date_label_shift" key;
            // without it the booking cannot find a number source, as the H9 case shows.
            Sql("insert into clinic_for_regist_ls (cfrl_new_id, cfrl_old_desc) values ('H1', '" + Tomorrow + "_内科专家_上午')");

            // Booking creates the patient in pat_master_index from the ResidentInfo, then a
            // clinic_master row with status 0, and raises current_no and appointment_num.
            var locked = Plain(Service.register, Register("0", "PN1", ""));

            Assert.Equal("0", Text(locked, "root/state/stateCode"));
            Assert.Equal("预约成功！", Text(locked, "root/state/stateInfo"));
            string patientId = Scalar("select patient_id from pat_master_index where id_no = '110101199003071234'");
            Assert.Matches("^Z[0-9]{8}$", patientId);
            // The birth date comes from the ID number: 110101 19900307 1234 gives 1990-03-07.
            Assert.Equal("1990/3/7 0:00:00", Scalar("select date_of_birth from pat_master_index"));
            string visitNo = Scalar("select visit_no from clinic_master");
            // The clinic number is the visit date as yyyyMMdd followed by visit_no padded to four
            // digits, so visit 12 becomes the date plus 0012.
            string clinicNo = DateTime.Parse(Tomorrow).ToString("yyyyMMdd") + visitNo.PadLeft(4, '0');
            Assert.Equal(clinicNo, Text(locked, "root/output/hisNum"));
            Assert.Equal(clinicNo, Text(locked, "root/output/hisRegisterCode"));
            Assert.Equal("李四", Text(locked, "root/output/name"));
            // numSlip 4 is the current number before booking; current_no moves on to 5 afterwards.
            Assert.Equal("4", Text(locked, "root/output/numSlip"));
            Assert.Equal("11", Text(locked, "root/output/remainderMount"));
            Assert.Equal("PN1", Text(locked, "root/output/platNum"));
            Assert.Equal("22", Text(locked, "root/output/recordState"));
            // clinic_charge 8 is the 5 + 3 fee, and trade_no stores the platform number PN1 so the
            // later cancel can find the row.
            Assert.Equal(patientId + "|0|8|PN1|专家|D01", Scalar("select patient_id || '|' || registration_status || '|' || clinic_charge || '|' || trade_no || '|' || clinic_type || '|' || visit_dept from clinic_master"));
            Assert.Equal("1", Scalar("select count(*) from clinic_master_ly"));
            Assert.Equal("5|2", Scalar("select current_no || '|' || appointment_num from clinic_for_regist"));
            Assert.Equal("7:00-12:00|" + visitNo, Scalar("select visit_text || '|' || visit_no from tb_registrationresolve"));

            // Cancelling names the booking by oldPlatNum PN1, and the reply echoes that number,
            // not the new PN2.
            var unlocked = Plain(Service.register, Register("1", "PN2", "PN1"));

            Assert.Equal("取消预约成功！", Text(unlocked, "root/state/stateInfo"));
            Assert.Equal(clinicNo, Text(unlocked, "root/output/oldHisNum"));
            Assert.Equal("PN1", Text(unlocked, "root/output/platNum"));
            Assert.Equal("20", Text(unlocked, "root/output/recordState"));
            Assert.Equal("0", Scalar("select count(*) from clinic_master"));
            // Cancelling deletes the clinic_master row and returns both counters to their seeded 4
            // and 1.
            Assert.Equal("4|1", Scalar("select current_no || '|' || appointment_num from clinic_for_regist"));
        }

        [Fact]
        public void RegisterRefusesWhatItCannotLock()
        {
            // Limits 2 and 1 add up to 3, already below current number 4, so booking is refused on
            // quota.
            Clinic(Tomorrow, 2, 1, 4);
            Sql("insert into clinic_for_regist_ls (cfrl_new_id, cfrl_old_desc) values ('H1', '" + Tomorrow + "_内科专家_上午')");

            // A blank body is refused before any parsing.
            var empty = Plain(Service.register, " ");
            Assert.Equal("接收数据为空，不允许办理业务！", Text(empty, "root/state/stateInfo"));
            // H9 has no clinic_for_regist_ls row, so no number source is found.
            var unknown = Plain(Service.register, Register("0", "PN1", "", "H9"));
            Assert.Equal("根据号【H9】未查找到有效号源", Text(unknown, "root/state/stateInfo"));
            Assert.Equal("false", Text(unknown, "root/state/@success"));
            var full = Plain(Service.register, Register("0", "PN1", ""));
            Assert.Equal("当前已经超过限号了，不允许继续挂号！", Text(full, "root/state/stateInfo"));
            // current_no 1 lets the quota check pass, so the 北京医保 charge type is what refuses the
            // booking.
            Sql("update clinic_for_regist set current_no = 1", "update pat_master_index set charge_type = '北京医保'");
            var beijing = Plain(Service.register, Register("0", "PN1", ""));
            Assert.Equal("该患者类型不在自助预约行列，不允许预约【北京医保】！", Text(beijing, "root/state/stateInfo"));
            Assert.Equal("0", Scalar("select count(*) from clinic_master"));
            // No clinic_master row carries trade_no PN1, so there is nothing to cancel.
            var notLocked = Plain(Service.register, Register("1", "PN2", "PN1"));
            Assert.StartsWith("取消预约失败！预约号的编码【PN1】", Text(notLocked, "root/state/stateInfo"));
            Assert.Equal("-1", Text(notLocked, "root/state/stateCode"));
            Assert.Equal("false", Text(notLocked, "root/state/@success"));

            // a visit already taken (status 1) is not cancelled, and its counters stay
            Sql("insert into clinic_master (visit_date, visit_no, clinic_label, visit_time_desc, trade_no, registration_status) values (to_date('" + Tomorrow + "','yyyy-mm-dd'), 9, '内科专家', '上午', 'PN1', 1)");
            // The row for PN1 has status 1, and a cancel leaves it and the 1 and 1 counters
            // untouched.
            var taken = Plain(Service.register, Register("1", "PN2", "PN1"));
            Assert.StartsWith("取消预约失败！预约号的编码【PN1】", Text(taken, "root/state/stateInfo"));
            Assert.Equal("1|1", Scalar("select current_no || '|' || appointment_num from clinic_for_regist"));
        }

        [Fact]
        public void DoRegRegistersAndPaysFromThePrepayment()
        {
            Clinic(Today, 10, 5, 4);
            Patient(20);
            // registration_num is null here and ends at 1, so a null counter is counted as zero.
            Sql("update clinic_for_regist set registration_num = null");

            var reply = Plain(Service.DoReg, DoRegRequest("P01", "8"));

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            string visitNo = Scalar("select visit_no from clinic_master");
            string clinicNo = DateTime.Today.ToString("yyyyMMdd") + visitNo.PadLeft(4, '0');
            Assert.Equal(clinicNo, Text(reply, "response/RegFlow"));
            Assert.Equal("日期：" + DateTime.Today + " 时段：上午", Text(reply, "response/SeeTime"));
            // SeeNO 1 is the first registration of the shift, while serial_no stores the current
            // number 4 that was taken.
            Assert.Equal("1", Text(reply, "response/SeeNO"));
            Assert.Equal("专家", Text(reply, "response/RegType"));
            Assert.Equal("王五", Text(reply, "response/PatientName"));
            Assert.Equal("门诊二楼", Text(reply, "response/DepartmentName"));
            Assert.Equal("ZYS", Text(reply, "response/DoctorID"));
            Assert.Equal("张医生", Text(reply, "response/DoctorName"));
            // Balance 12 is the 20 prepaid minus the 8 paid.
            Assert.Equal("12", Text(reply, "response/Balance"));
            Assert.Equal("1|4|自预交金|8|C1", Scalar("select registration_status || '|' || serial_no || '|' || pay_way || '|' || clinic_charge || '|' || card_no from clinic_master"));
            // Paying marks R0 as used and writes two ZA receipts: a 结余 of 12 left unused and a 结算
            // of -8 marked used, so 20 = 12 + 8.
            Assert.Equal("1", Scalar("select used_flag from prepayment_rcpt where rcpt_no = 'R0'"));
            Assert.Equal("结余 12 0|结算 -8 1", Scalar("select group_concat(transact_type || ' ' || amount || ' ' || used_flag order by amount desc separator '|') from prepayment_rcpt where rcpt_no like 'ZA%'"));
            Assert.Equal("5|1", Scalar("select current_no || '|' || registration_num from clinic_for_regist"));
            Assert.Equal("7:00-12:00", Scalar("select visit_text from tb_registrationresolve"));
        }

        [Fact]
        public void DoRegRefusesWithoutPatientBalanceOrOpenShift()
        {
            Clinic(Today, 10, 5, 4);
            Patient(5);
            // Prepaid 5 is less than the 8 requested.
            var poor = Plain(Service.DoReg, DoRegRequest("P01", "8"));
            Assert.Equal("余额不足", Text(poor, "response/ErrorMsg"));
            // Paying 3 is refused because it is less than the 挂号费 of 5.
            var clinicFeeOnly = Plain(Service.DoReg, DoRegRequest("P01", "3"));
            Assert.Equal("费用小于挂号费！", Text(clinicFeeOnly, "response/ErrorMsg"));
            var stranger = Plain(Service.DoReg, DoRegRequest("P99", "8"));
            Assert.Equal("没有查询到患者信息，不允许挂号！", Text(stranger, "response/ErrorMsg"));
            Sql("update pat_card_memo set charge_type = '北京医保'");
            // Paying 5 equals both the 挂号费 and the prepaid balance, so neither money check is what
            // refuses; the charge-type check does.
            var beijing = Plain(Service.DoReg, DoRegRequest("P01", "5"));
            Assert.Equal("该患者类型不在自助挂号范围之内，不允许挂号！【北京医保】", Text(beijing, "response/ErrorMsg"));
            Assert.Equal("0", Scalar("select count(*) from clinic_master"));

            // current_no 16 is past the 10 + 5 = 15 quota.
            Sql("update clinic_for_regist set current_no = 16");
            var full = Plain(Service.DoReg, DoRegRequest("P01", "8"));
            Assert.Equal("当前已经超过限号了，不允许继续挂号！", Text(full, "response/ErrorMsg"));
            // Without clinic_index the department for the label cannot be found.
            Sql("delete from clinic_index");
            var noDept = Plain(Service.DoReg, DoRegRequest("P01", "8"));
            Assert.Equal("-1", Text(noDept, "response/ResultCode"));
            Assert.Equal("根据挂号信息无法查询到有效的科室，不能挂号！", Text(noDept, "response/ErrorMsg"));
        }

        [Fact]
        public void PayPreRegTakesTheBookedNumber()
        {
            Clinic(Today, 10, 5, 4);
            Patient(20);
            // A booked row with status 0 and clinic_no RF1, which the request's RegFlow names.
            Sql("insert into clinic_master (visit_date, visit_no, clinic_label, visit_time_desc, serial_no, patient_id, name, clinic_type, "
                + "visit_dept, doctor, registration_status, clinic_no, charge_type) values (to_date('" + Today + "','yyyy-mm-dd'), 7, '内科专家', "
                + "'上午', 4, 'P01', '王五', '专家', 'D01', 'U01', 0, 'RF1', '自费')");

            var reply = Plain(Service.PayPreReg, PayPreRegRequest("RF1", "8"));

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("预约取号成功！", Text(reply, "response/ErrorMsg"));
            Assert.Equal("RF1", Text(reply, "response/RegFlow"));
            Assert.Equal("1", Text(reply, "response/SeeNO"));
            Assert.Equal("门诊二楼", Text(reply, "response/DepartmentName"));
            Assert.Equal("ZYS", Text(reply, "response/DoctorID"));
            Assert.Equal("12", Text(reply, "response/Balance"));
            // Taking the number sets status 2, stores the kiosk UserID K01 as operator and gives
            // actual serial number 1.
            Assert.Equal("2|K01|1|自预交金", Scalar("select registration_status || '|' || operator || '|' || serial_no_actual || '|' || pay_way from clinic_master"));
            Assert.Equal("结余 12|结算 -8", Scalar("select group_concat(transact_type || ' ' || amount order by amount desc separator '|') from prepayment_rcpt where rcpt_no like 'ZA%'"));

            // the request date in the digits its field documents (YYYYMMDDHH)
            Sql("insert into clinic_master (visit_date, visit_no, clinic_label, visit_time_desc, serial_no, patient_id, clinic_type, registration_status, clinic_no) "
                + "values (to_date('" + Today + "','yyyy-mm-dd'), 8, '内科专家', '上午', 5, 'P01', '专家', 0, 'RF2')");
            // The second booked number of the shift gets SeeNO 2 when the date is sent as
            // yyyyMMddHH.
            var digits = Plain(Service.PayPreReg, PayPreRegRequest("RF2", "8", DateTime.Now.ToString("yyyyMMddHH")));
            Assert.Equal("0", Text(digits, "response/ResultCode"));
            Assert.Equal("2", Text(digits, "response/SeeNO"));
        }

        [Fact]
        public void PayPreRegRefusesUnknownFlowAndShortPayment()
        {
            Clinic(Today, 10, 5, 4);
            Patient(5);
            Sql("insert into clinic_master (visit_date, clinic_label, visit_time_desc, clinic_type, registration_status, clinic_no) "
                + "values (to_date('" + Today + "','yyyy-mm-dd'), '内科专家', '上午', '专家', 0, 'RF1')");

            // No clinic_master row has clinic_no RF9.
            var unknown = Plain(Service.PayPreReg, PayPreRegRequest("RF9", "8"));
            Assert.Equal("预约挂号取号失败！", Text(unknown, "response/ErrorMsg"));
            // Paying 7 is below the 5 + 3 = 8 fee.
            var underpaid = Plain(Service.PayPreReg, PayPreRegRequest("RF1", "7"));
            Assert.Equal("缴费不足（挂号费用大于缴费费用）！", Text(underpaid, "response/ErrorMsg"));
            // The 8 paid covers the fee, but prepaid 5 does not.
            var poor = Plain(Service.PayPreReg, PayPreRegRequest("RF1", "8"));
            Assert.Equal("余额不足！", Text(poor, "response/ErrorMsg"));
            // None of the three refusals changed the booked row's status.
            Assert.Equal("0", Scalar("select registration_status from clinic_master"));
        }
    }
}
