/*
 * Tests for the kiosk's query calls on Service, which take and return plain XML. Each test seeds
 * the schedule, department, staff, price or prepayment tables through Sql. It then sends a request
 * string through Plain and reads the reply with XPath through Text and SelectNodes. The seeded
 * rows sit on both sides of a date, department, doctor, type or status boundary, so the asserted
 * item counts show which rows each query keeps. The tests share one set of tables, so most of them
 * delete the rows they depend on before inserting their own.
 */
using System;
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>The kiosk's plain-XML department, schedule, prepayment and refund queries.</summary>
    public class KioskQueryTests : Caller
    {
        /// <summary>
        /// Empties the six tables behind the registration-type, department, schedule and stop-list
        /// queries, so rows from an earlier test cannot add items or prices to a reply.
        /// </summary>
        private static void ClearSchedule()
        {
            Sql("delete from clinic_for_regist", "delete from clinic_index", "delete from dept_dict", "delete from staff_dict",
                "delete from clinic_type_setting", "delete from price_list");
        }

        /// <summary>
        /// Builds a SQL to_date literal for the calendar day only. For example, 4 March 2024
        /// becomes to_date('2024-03-04','yyyy-mm-dd'), so the seeded clinic_date has no time part.
        /// </summary>
        private static string Day(DateTime day)
        {
            return "to_date('" + day.ToString("yyyy-MM-dd") + "','yyyy-mm-dd')";
        }

        [Fact]
        public void QueryPrePayRecordListsPaymentsInTheDateRange()
        {
            // Four receipts sit around the 1–10 January range for P001. R1 is a payment in range;
            // R2 is in range but has another transact_type; R3 falls on 11 January; R4 belongs to
            // P002.
            Sql("delete from prepayment_rcpt",
                "insert into prepayment_rcpt (rcpt_no, patient_id, transact_type, transact_date, pay_way, amount, operator_no) values ('R1', 'P001', '交款', to_date('2024-01-05 10:20:30','yyyy-mm-dd hh24:mi:ss'), '现金', 100.5, 'OP1')",
                "insert into prepayment_rcpt (rcpt_no, patient_id, transact_type, transact_date, pay_way, amount, operator_no) values ('R2', 'P001', '退款', to_date('2024-01-06 09:00:00','yyyy-mm-dd hh24:mi:ss'), '现金', 50, 'OP1')",
                "insert into prepayment_rcpt (rcpt_no, patient_id, transact_type, transact_date, pay_way, amount, operator_no) values ('R3', 'P001', '交款', to_date('2024-01-11 09:00:00','yyyy-mm-dd hh24:mi:ss'), '微信', 20, 'OP2')",
                "insert into prepayment_rcpt (rcpt_no, patient_id, transact_type, transact_date, pay_way, amount, operator_no) values ('R4', 'P002', '交款', to_date('2024-01-05 09:00:00','yyyy-mm-dd hh24:mi:ss'), '微信', 30, 'OP2')");

            var reply = Plain(Service.QueryPrePayRecord, "<Request><TransCode>3001</TransCode><PatientID>P001</PatientID>"
                + "<StartDate>2024-01-01</StartDate><EndDate>2024-01-10</EndDate><UserID>K1</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("门诊充值记录查询成功！", Text(reply, "response/ErrorMsg"));
            // A single item shows that patient, end date and transact_type all filter together,
            // because R2, R3 and R4 each fail exactly one of those checks.
            Assert.Equal(1, reply.SelectNodes("response/List/Item").Count);
            Assert.Equal("R1", Text(reply, "response/List/Item/TranSerialNO"));
            // TranTime keeps the time of day in yyyy-MM-dd HH:mm:ss form, and Amount prints the
            // stored 100.5 without padding.
            Assert.Equal("2024-01-05 10:20:30", Text(reply, "response/List/Item/TranTime"));
            Assert.Equal("现金", Text(reply, "response/List/Item/PayTypeName"));
            Assert.Equal("100.5", Text(reply, "response/List/Item/Amount"));
            Assert.Equal("OP1", Text(reply, "response/List/Item/UserID"));
        }

        [Fact]
        public void QueryRegTypeSumsTheCurrentPricesOfEachClinicType()
        {
            // A fixed day keeps the to_date literals in step with the Date element of the request.
            DateTime day = new DateTime(2024, 3, 4);
            ClearSchedule();
            // D01 has an expert label with a morning and an afternoon shift and a general label
            // with one shift; the emergency label belongs to D02. Only the expert type has fee
            // settings: P1 and P2 are current, while P3 carries a stop_date in 2020.
            Sql("insert into dept_dict (dept_code, dept_name, dept_rank) values ('D01', '内科', 1)",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科专家', 'D01', 'U01', '专家')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科普通', 'D01', null, '普通')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('外科急诊', 'D02', null, '急诊')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day) + ", '内科专家', '上午')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day) + ", '内科专家', '下午')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day) + ", '内科普通', '上午')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day) + ", '外科急诊', '上午')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '挂号费', 'P1')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '诊查费', 'P2')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '旧诊查费', 'P3')",
                "insert into price_list (item_code, price) values ('P1', 5)",
                "insert into price_list (item_code, price) values ('P2', 10.5)",
                "insert into price_list (item_code, price, stop_date) values ('P3', 7, to_date('2020-01-01','yyyy-mm-dd'))");

            var reply = Plain(Service.QueryRegType, "<Request><TransCode>1001</TransCode><UserID>K1</UserID>"
                + "<Date>2024-03-04</Date><Department>D01</Department></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("查询挂号类别成功！", Text(reply, "response/ErrorMsg"));
            // There is one item per clinic type of D01, not one per shift. The expert label's two
            // shifts fold into one item, and the D02 label is left out.
            Assert.Equal(2, reply.SelectNodes("response/List/Item").Count);
            // Cost adds only prices still in force: 5 (P1) + 10.5 (P2) = 15.5. Counting P3's 7
            // despite its past stop_date would have given 22.5.
            Assert.Equal("15.5", Text(reply, "response/List/Item[TypeName='专家']/Cost"));
            Assert.Equal("1", Text(reply, "response/List/Item[TypeName='专家']/ReglevlValid"));
            // A type with no clinic_type_setting rows is still listed, but its Cost is empty
            // rather than 0.
            Assert.Equal("", Text(reply, "response/List/Item[TypeName='普通']/Cost"));
        }

        [Fact]
        public void QueryDepartmentLevelOneListOrdersTheDaysDepartmentsByRank()
        {
            DateTime day = new DateTime(2024, 3, 4);
            ClearSchedule();
            // The ranks run against code order. D03 has the lowest rank but is scheduled only for
            // the next day, D02 outranks D01, and D01 has two shifts on the day.
            Sql("insert into dept_dict (dept_code, dept_name, dept_rank) values ('D01', '内科', 2)",
                "insert into dept_dict (dept_code, dept_name, dept_rank) values ('D02', '外科', 1)",
                "insert into dept_dict (dept_code, dept_name, dept_rank) values ('D03', '眼科', 0)",
                "insert into clinic_index (clinic_label, clinic_dept, clinic_type) values ('内科普通', 'D01', '普通')",
                "insert into clinic_index (clinic_label, clinic_dept, clinic_type) values ('外科普通', 'D02', '普通')",
                "insert into clinic_index (clinic_label, clinic_dept, clinic_type) values ('眼科普通', 'D03', '普通')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day) + ", '内科普通', '上午')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day) + ", '内科普通', '下午')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day) + ", '外科普通', '上午')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day.AddDays(1)) + ", '眼科普通', '上午')");

            var reply = Plain(Service.QueryDepartmentLevelOneList, "<Request><TransCode>1002</TransCode><Date>2024-03-04</Date>"
                + "<RegTypeID></RegTypeID><UserID>K1</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            var items = reply.SelectNodes("response/List/Item");
            // There are two items: D03 drops out for having no row on the requested day, and D01's
            // two shifts yield one item.
            Assert.Equal(2, items.Count);
            // Ascending dept_rank puts D02 (rank 1) ahead of D01 (rank 2).
            Assert.Equal("D02", items[0].SelectSingleNode("DepartmentID").InnerText);
            Assert.Equal("外科", items[0].SelectSingleNode("DepartmentName").InnerText);
            Assert.Equal("D01", items[1].SelectSingleNode("DepartmentID").InnerText);
            // Cost is printed with two decimals. With an empty RegTypeID and no price rows, it
            // comes out as 0.00.
            Assert.Equal("0.00", items[1].SelectSingleNode("Cost").InnerText);
        }

        [Fact]
        public void QueryDepartmentLevelTwoListAnswersOneEmptyItem()
        {
            // Nothing is seeded for this call. It still answers success with one item whose fields
            // are empty, and it accepts the lowercase request root.
            var reply = Plain(Service.QueryDepartmentLevelTwoList, "<request><TransCode>1003</TransCode><Date>2024-03-04</Date>"
                + "<DepartmentCode1>D01</DepartmentCode1><UserID>K1</UserID></request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("二级挂号科室查询成功！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, reply.SelectNodes("response/List/Item").Count);
            Assert.Equal("", Text(reply, "response/List/Item/DepartmentID"));
        }

        [Fact]
        public void QueryRegScheduleMapsTodaysShiftsByDepartmentOrDoctor()
        {
            // The request has no date element, and the seed uses the current day and the next one,
            // so shifts are matched against today.
            DateTime today = DateTime.Today;
            ClearSchedule();
            // Today the expert label has a morning shift, and the second label has both a stop row
            // and a day-and-night row. Tomorrow's afternoon shift must not appear.
            Sql("insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科专家', 'D01', 'U01', '专家')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科专家2', 'D01', 'U02', '专家')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(today) + ", '内科专家', '上午')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(today) + ", '内科专家2', '停诊')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(today) + ", '内科专家2', '昼夜')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(today.AddDays(1)) + ", '内科专家', '下午')");

            var byDept = Plain(Service.QueryRegSchedule, "<Request><TransCode>1004</TransCode><InCode>D01</InCode>"
                + "<UserID>K1</UserID><TypeName>专家</TypeName></Request>");
            Assert.Equal("0", Text(byDept, "response/ResultCode"));
            Assert.Equal("查询挂号班次成功！", Text(byDept, "response/ErrorMsg"));
            // There are two items, morning and day-and-night; the stop row and tomorrow's shift
            // are left out.
            Assert.Equal(2, byDept.SelectNodes("response/List/Item").Count);
            // Shift names map to fixed codes and hours. Morning is code 2 and runs from 7:00 to
            // 12:00, and the day-and-night shift ends at 24:00.
            Assert.Equal("2", Text(byDept, "response/List/Item[Name='上午']/Code"));
            Assert.Equal("7:00", Text(byDept, "response/List/Item[Name='上午']/BeginTime"));
            Assert.Equal("12:00", Text(byDept, "response/List/Item[Name='上午']/EndTime"));
            Assert.Equal("24:00", Text(byDept, "response/List/Item[Name='昼夜']/EndTime"));

            // The same InCode element also takes a doctor code. U01 owns only the expert label,
            // whose one shift today is the morning.
            var byDoctor = Plain(Service.QueryRegSchedule, "<Request><TransCode>1004</TransCode><InCode>U01</InCode>"
                + "<UserID>K1</UserID><TypeName>专家</TypeName></Request>");
            Assert.Equal(1, byDoctor.SelectNodes("response/List/Item").Count);
            Assert.Equal("上午", Text(byDoctor, "response/List/Item/Name"));
        }

        [Fact]
        public void QueryRefundableListAnswersOneEmptyItem()
        {
            var reply = Plain(Service.QueryRefundableList, "<request><TransCode>2001</TransCode><PatientID>P001</PatientID>"
                + "<RegisterNO>1</RegisterNO><BeginDate>2024-01-01</BeginDate><EndDate>2024-01-10</EndDate><UserID>K1</UserID></request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功获取可退费列表！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, reply.SelectNodes("response/List/Item").Count);
            Assert.Equal("", Text(reply, "response/List/Item/InvoiceNO"));
        }

        [Fact]
        public void QueryStopDiagnoseDoctorListsStoppedDoctorsInTheRange()
        {
            DateTime day = new DateTime(2024, 3, 4);
            ClearSchedule();
            // On 4 March the expert label of doctor U01 is stopped; on the 5th it has a morning
            // shift; on the 13th it is stopped again, outside the range. The general label is
            // stopped on the 4th but has no doctor.
            Sql("insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name) values ('U01', '张医生')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科专家', 'D01', 'U01', '专家')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科普通', 'D01', null, '普通')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day) + ", '内科专家', '停诊')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day.AddDays(1)) + ", '内科专家', '上午')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day.AddDays(9)) + ", '内科专家', '停诊')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc) values (" + Day(day) + ", '内科普通', '停诊')");

            var reply = Plain(Service.queryStopDiagnoseDoctor, "<Request><TransCode>2002</TransCode><BeginDate>2024-03-01</BeginDate>"
                + "<EndDate>2024-03-07</EndDate><UserID>K1</UserID></Request>");

            // This query reports success as "1", whereas the registration queries above report
            // "0".
            Assert.Equal("1", Text(reply, "response/ResultCode"));
            // There is one item. The 5 March row is not a stop, 13 March lies past the 7 March end
            // date, and the general label without a doctor is left out.
            Assert.Equal(1, reply.SelectNodes("response/List/Item").Count);
            Assert.Equal("D01", Text(reply, "response/List/Item/DeptID"));
            Assert.Equal("U01", Text(reply, "response/List/Item/DoctID"));
            Assert.Equal("内科", Text(reply, "response/List/Item/DeptName"));
            Assert.Equal("张医生", Text(reply, "response/List/Item/DoctName"));
            // ScheduleTime is the clinic date's DateTime.ToString(), so it follows the current
            // culture and includes the midnight time.
            Assert.Equal(day.ToString(), Text(reply, "response/List/Item/ScheduleTime"));
        }

        [Fact]
        public void QueryAllDepartmentListsOutpatientDepartments()
        {
            // Outpatient departments carry outp_or_inp '0', so the ward row marked '1' must not be
            // listed.
            Sql("delete from dept_dict",
                "insert into dept_dict (dept_code, dept_name, outp_or_inp) values ('D01', '内科门诊', '0')",
                "insert into dept_dict (dept_code, dept_name, outp_or_inp) values ('W01', '内科病房', '1')");

            var reply = Plain(Service.queryAllDepartment, "<Request><TransCode>2003</TransCode><UserID>K1</UserID></Request>");

            // Success is "1" here as well.
            Assert.Equal("1", Text(reply, "response/ResultCode"));
            Assert.Equal("成功获取门诊科室信息！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, reply.SelectNodes("response/List/Item").Count);
            Assert.Equal("D01", Text(reply, "response/List/Item/DepartmentID"));
            Assert.Equal("内科门诊", Text(reply, "response/List/Item/DepartmentName"));
        }

        [Fact]
        public void QueryAllDoctorListsDoctorsWithAUserName()
        {
            // U01 is a doctor with a title. U02 has no title and a dept_code missing from
            // dept_dict. N01 is a nurse, and the fourth doctor has no user_name.
            Sql("delete from staff_dict", "delete from dept_dict",
                "insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name, title, dept_code, job) values ('U01', '张医生', '主任医师', 'D01', '医生')",
                "insert into staff_dict (user_name, name, title, dept_code, job) values ('U02', '李医生', null, 'D09', '医生')",
                "insert into staff_dict (user_name, name, title, dept_code, job) values ('N01', '王护士', '护师', 'D01', '护士')",
                "insert into staff_dict (user_name, name, title, dept_code, job) values (null, '赵医生', '医师', 'D01', '医生')");

            var reply = Plain(Service.queryAllDoctor, "<Request><TransCode>2004</TransCode><UserID>K1</UserID></Request>");

            Assert.Equal("1", Text(reply, "response/ResultCode"));
            // There are two items: the nurse is dropped by job, and the row without a user_name is
            // dropped as well.
            Assert.Equal(2, reply.SelectNodes("response/List/Item").Count);
            Assert.Equal("张医生", Text(reply, "response/List/Item[DoctorID='U01']/DoctorName"));
            Assert.Equal("主任医师", Text(reply, "response/List/Item[DoctorID='U01']/DoctorLevel"));
            Assert.Equal("D01", Text(reply, "response/List/Item[DoctorID='U01']/DepartmentID"));
            // A null title becomes an empty DoctorLevel. U02 is still listed with D09, so a
            // department absent from dept_dict does not remove the doctor.
            Assert.Equal("", Text(reply, "response/List/Item[DoctorID='U02']/DoctorLevel"));
            Assert.Equal("D09", Text(reply, "response/List/Item[DoctorID='U02']/DepartmentID"));
        }

        [Fact]
        public void NoRowsAnswerMinusOneWithOneEmptyItem()
        {
            // With the schedule and prepayment tables emptied, every call below takes its no-rows
            // path.
            ClearSchedule();
            Sql("delete from prepayment_rcpt");

            var prepay = Plain(Service.QueryPrePayRecord, "<Request><TransCode>3001</TransCode><PatientID>P001</PatientID>"
                + "<StartDate>2024-01-01</StartDate><EndDate>2024-01-10</EndDate><UserID>K1</UserID></Request>");
            // With no rows, the reply has "-1" and a failure message, and the item fields read as
            // empty strings.
            Assert.Equal("-1", Text(prepay, "response/ResultCode"));
            Assert.Equal("门诊充值记录查询失败！", Text(prepay, "response/ErrorMsg"));
            Assert.Equal("", Text(prepay, "response/List/Item/TranSerialNO"));

            var regType = Plain(Service.QueryRegType, "<Request><TransCode>1001</TransCode><UserID>K1</UserID>"
                + "<Date>2024-03-04</Date><Department>D01</Department></Request>");
            Assert.Equal("-1", Text(regType, "response/ResultCode"));
            Assert.Equal("当前日期下没有查询到挂号类别！", Text(regType, "response/ErrorMsg"));

            var levelOne = Plain(Service.QueryDepartmentLevelOneList, "<Request><TransCode>1002</TransCode><Date>2024-03-04</Date>"
                + "<RegTypeID></RegTypeID><UserID>K1</UserID></Request>");
            Assert.Equal("-1", Text(levelOne, "response/ResultCode"));
            Assert.Equal("一级挂号科室查询失败！", Text(levelOne, "response/ErrorMsg"));

            var schedule = Plain(Service.QueryRegSchedule, "<Request><TransCode>1004</TransCode><InCode>D01</InCode>"
                + "<UserID>K1</UserID><TypeName>专家</TypeName></Request>");
            Assert.Equal("-1", Text(schedule, "response/ResultCode"));
            Assert.Equal("查询挂号班次失败！", Text(schedule, "response/ErrorMsg"));

            var stopped = Plain(Service.queryStopDiagnoseDoctor, "<Request><TransCode>2002</TransCode><BeginDate>2024-03-01</BeginDate>"
                + "<EndDate>2024-03-07</EndDate><UserID>K1</UserID></Request>");
            // The calls that answer "1" on success still answer "-1" when nothing is found.
            Assert.Equal("-1", Text(stopped, "response/ResultCode"));
            Assert.Equal("获取时间段内的停诊医生信息失败！", Text(stopped, "response/ErrorMsg"));

            var depts = Plain(Service.queryAllDepartment, "<Request><TransCode>2003</TransCode><UserID>K1</UserID></Request>");
            Assert.Equal("-1", Text(depts, "response/ResultCode"));
            Assert.Equal("获取门诊科室信息失败！", Text(depts, "response/ErrorMsg"));

            var doctors = Plain(Service.queryAllDoctor, "<Request><TransCode>2004</TransCode><UserID>K1</UserID></Request>");
            Assert.Equal("-1", Text(doctors, "response/ResultCode"));
            Assert.Equal("获取所有门诊医生信息失败！", Text(doctors, "response/ErrorMsg"));
            Assert.Equal("", Text(doctors, "response/List/Item/DoctorID"));
        }

        [Fact]
        public void QueryStopDiagnoseDoctorWithoutADateAnswersAnException()
        {
            // Leaving out BeginDate sends this call to its exception message rather than the
            // no-rows failure.
            var reply = Plain(Service.queryStopDiagnoseDoctor, "<Request><TransCode>2002</TransCode>"
                + "<EndDate>2024-03-07</EndDate><UserID>K1</UserID></Request>");

            Assert.Equal("-1", Text(reply, "response/ResultCode"));
            // StartsWith is used because the fixed prefix of the message may be followed by
            // further text.
            Assert.StartsWith("获取时间段内的停诊医生信息异常！", Text(reply, "response/ErrorMsg"));
            // Even the exception reply reads as an empty ScheduleTime under List/Item.
            Assert.Equal("", Text(reply, "response/List/Item/ScheduleTime"));
        }
    }
}
