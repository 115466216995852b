/*
 * Drives the platform's appointment calls through Enc, which takes a service method and an XML
 * request and yields the reply as an XmlDocument. Invoker supplies the credentials block at the
 * head of each valid request. Schedule seeds one clinic label with its department, doctor, fee
 * items and one clinic_for_regist row per time slot. Id and Order build the schedule id and the
 * booking request that the schedule, flag and order tests exchange with the service. In most
 * replies a returncode of 1 marks success and 0 a refusal explained in errormsg.
 */
using System;
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>The platform's encrypted appointment methods.</summary>
    public class PlatformAppointmentTests : Caller
    {
        [Fact]
        public void RefundGhAnswersOnlyTheRightInvoker()
        {
            // The body closes the request element, so each call prefixes an opening request tag
            // and an invoker block.
            string body = "<requestdata><orderid>1</orderid><audopertor>13800000000</audopertor></requestdata></request>";
            // With a bad password the reply carries returncode 0 and the credential-mismatch
            // message.
            var wrong = Enc(Service.RefundGh, "<request><invoker><requestid>YOUR_ID</requestid><password>bad</password></invoker>" + body);
            Assert.Equal("0", Text(wrong, "response/returnresult/returncode"));
            Assert.Equal("访问用户名和密码不一致！", Text(wrong, "response/returnresult/errormsg"));

            var right = Enc(Service.RefundGh, "<request>" + Invoker + body);
            // With the right invoker the call gets past the credential check, and the test expects
            // the literal text asserted here as returncode.
            Assert.Equal("返回代码", Text(right, "response/returnresult/returncode"));
        }

        [Fact]
        public void GetScheduleListPagesTheScheduleRows()
        {
            string day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            // Two rows, morning and afternoon, for one clinic label tomorrow. Only a
            // registration-fee price is set up, so clinicfee is expected as 0.
            Sql("delete from clinic_for_regist", "delete from clinic_index", "delete from dept_dict", "delete from staff_dict",
                "delete from clinic_type_setting", "delete from price_list",
                "insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name, title) values ('U01', '张医生', '主任医师')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科专家', 'D01', 'U01', '专家')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '挂号费', 'P1')",
                "insert into price_list (item_code, price) values ('P1', 5)",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc, registration_limits, appointment_limits, current_no, registration_num, appointment_num) values (to_date('" + day + "','yyyy-mm-dd'), '内科专家', '上午', 10, 5, 0, 1, 1)",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc, registration_limits, appointment_limits, current_no, registration_num, appointment_num) values (to_date('" + day + "','yyyy-mm-dd'), '内科专家', '下午', 10, 5, 0, 1, 1)");
            // One row per page: two matching rows give rowcountall 2, pagecountall 2 and one row
            // on the current page. The start date is left empty and the end date is tomorrow.
            string request = "<request>" + Invoker + "<pageactionin><currentpagenum>1</currentpagenum><rowsperpage>1</rowsperpage>"
                + "<pageaction></pageaction><topagenum></topagenum></pageactionin><retrieveargs><outpdate_start></outpdate_start>"
                + "<outpdate_end>" + day + "</outpdate_end><timeinterval></timeinterval><deptcode>D01</deptcode><doctorno></doctorno>"
                + "<specialty></specialty></retrieveargs></request>";

            var reply = Enc(Service.GetScheduleList, request);

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            Assert.Equal("2", Text(reply, "response/pageactionout/rowcountall"));
            Assert.Equal("2", Text(reply, "response/pageactionout/pagecountall"));
            Assert.Equal("1", Text(reply, "response/pageactionout/currentpagecount"));
            Assert.Equal("张医生", Text(reply, "response/data/data_row/doctorname"));
            Assert.Equal("5", Text(reply, "response/data/data_row/registrationfee"));
            Assert.Equal("0", Text(reply, "response/data/data_row/clinicfee"));
            // Setting the start date equal to the end date still matches both rows of that day.
            var oneDay = Enc(Service.GetScheduleList, request.Replace("<outpdate_start></outpdate_start>", "<outpdate_start>" + day + "</outpdate_start>"));
            Assert.Equal("2", Text(oneDay, "response/pageactionout/rowcountall"));
        }
            /// <summary>One clinic label 内科专家 (department D01, doctor U01, type 专家, fees 5 and 10) and its rows on one day.</summary>
        private static void Schedule(DateTime day, params string[] times)
        {
            // Clears every schedule table first, so each call leaves only the rows it is given.
            // The fee items map P1 at 5 to registration and P2 at 10 to clinic, which tests read
            // back as registrationfee 5 and clinicfee 10.
            Sql("delete from clinic_for_regist", "delete from clinic_index", "delete from dept_dict", "delete from staff_dict",
                "delete from clinic_type_setting", "delete from price_list",
                "insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name, title, dept_code, emp_no, input_code, job, create_date) values ('U01', '张医生', '主任医师', 'D01', 'E01', 'ZYS', '医生', to_date('2020-03-04 05:06:07','yyyy-mm-dd hh24:mi:ss'))",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科专家', 'D01', 'U01', '专家')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '挂号费', 'P1')",
                "insert into clinic_type_setting (clinic_type, charge_item, price_item) values ('专家', '诊疗费', 'P2')",
                "insert into price_list (item_code, price) values ('P1', 5)",
                "insert into price_list (item_code, price) values ('P2', 10)");
            foreach (string time in times)
            {
                // time: "时段,挂号限额,已叫号"
                string[] t = time.Split(',');
                // The limit and the called number go into the SQL unquoted, while the appointment
                // limit is fixed at 5 and both counts at 1. With "上午,10,16", the called number 16
                // exceeds the limit 10, which the flag tests expect to read as full.
                Sql("insert into clinic_for_regist (clinic_date, clinic_label, time_desc, registration_limits, appointment_limits, current_no, registration_num, appointment_num) values (to_date('" + day.ToString("yyyy-MM-dd") + "','yyyy-mm-dd'), '内科专家', '" + t[0] + "', " + t[1] + ", 5, " + t[2] + ", 1, 1)");
            }
        }

        private static string Id(DateTime day, string time)
        {
            // Schedule id: the day's default DateTime.ToString() text, the time slot and the
            // clinic label, joined by underscores. Tests compare it as a string with the
            // scheduleid the service returns, so the two formats must match exactly.
            return day.ToString() + "_" + time + "_内科专家";
        }

        [Fact]
        public void GetSchedulePartTimeListsEveryTimeOfTheDay()
        {
            DateTime day = DateTime.Today.AddDays(1);
            Schedule(day, "上午,10,0", "下午,10,0");

            // Asks by the morning id but expects every slot of that day, two rows with the morning
            // first.
            var reply = Enc(Service.GetSchedulePartTime, "<request>" + Invoker + "<requestdata><scheduleid>" + Id(day, "上午") + "</scheduleid></requestdata></request>");

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            Assert.Equal(2, reply.SelectNodes("response/data/data_row").Count);
            Assert.Equal("上午", Text(reply, "response/data/data_row/parttimeid"));
            Assert.Equal(Id(day, "上午"), Text(reply, "response/data/data_row/scheduleid"));
            Assert.Equal("1", Text(reply, "response/data/data_row/regflag"));
        }

        [Fact]
        public void GetDoctorListMarksADoctorWithRowsToday()
        {
            // A schedule row dated today is what makes scheduleflag 1 for U01.
            Schedule(DateTime.Today, "上午,10,0");
            string request = "<request>" + Invoker + "<pageactionin><currentpagenum>1</currentpagenum><rowsperpage>10</rowsperpage>"
                + "<pageaction></pageaction><topagenum></topagenum></pageactionin><retrieveargs><begindate></begindate><doctorno>U01</doctorno></retrieveargs></request>";

            var reply = Enc(Service.GetDoctorList, request);

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            Assert.Equal("1", Text(reply, "response/pageactionout/rowcountall"));
            Assert.Equal("内科", Text(reply, "response/data/data_row/deptname"));
            Assert.Equal("U01", Text(reply, "response/data/data_row/doctorno"));
            Assert.Equal("E01", Text(reply, "response/data/data_row/doctorcode"));
            Assert.Equal("张医生", Text(reply, "response/data/data_row/doctorname"));
            Assert.Equal("1", Text(reply, "response/data/data_row/scheduleflag"));
            // create_date comes back formatted as year-month-day hour:minute:second.
            Assert.Equal("2020-03-04 05:06:07", Text(reply, "response/data/data_row/createtime"));
            // U02 has no department and no schedule. firstOfOne asks for a one-row page with the
            // doctor number replaced. With the number empty, U02 is expected first, and each given
            // number narrows the page to that doctor.
            Sql("insert into staff_dict (user_name, name, job) values ('U02', '刘医生', '医生')");
            Func<string, System.Xml.XmlDocument> firstOfOne = no => Enc(Service.GetDoctorList, request.Replace("<rowsperpage>10<", "<rowsperpage>1<").Replace("U01", no));
            Assert.Equal("U02", Text(firstOfOne(""), "response/data/data_row/doctorno"));
            foreach (string no in new[] { "U01", "U02" })
            {
                Assert.Equal(no, Text(firstOfOne(no), "response/data/data_row/doctorno"));
            }
        }

        [Fact]
        public void GetDoctorScheduleFlagTellsFullFromOpen()
        {
            // Morning is full, with 16 called against a limit of 10, and afternoon is open.
            Schedule(DateTime.Today, "上午,10,16", "下午,10,0");
            string request = "<request>" + Invoker + "<pageactionin><currentpagenum>1</currentpagenum><rowsperpage>10</rowsperpage>"
                + "<pageaction></pageaction><topagenum></topagenum></pageactionin><retrieveargs><deptcode>D01</deptcode><doctorno>U01</doctorno></retrieveargs></request>";

            var reply = Enc(Service.GetDoctorScheduleFlag, request);

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            Assert.Equal("2", Text(reply, "response/pageactionout/rowcountall"));
            var rows = reply.SelectNodes("response/data/data_row");
            Assert.Equal(2, rows.Count);
            Assert.Equal("U01", rows[0].SelectSingleNode("doctorno").InnerText);
            // Rows come morning first: flag 2 for the full morning and 1 for the open afternoon.
            Assert.Equal("2", rows[0].SelectSingleNode("scheduleflag").InnerText);
            Assert.Equal("1", rows[1].SelectSingleNode("scheduleflag").InnerText);
            // Adds U02 with a one-row schedule today under a second D01 label, and U03 with no
            // schedule.
            Sql("insert into staff_dict (user_name, name, dept_code, job) values ('U02', '刘医生', 'D01', '医生')",
                "insert into staff_dict (user_name, name, dept_code, job) values ('U03', '王医生', 'D01', '医生')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科普通', 'D01', 'U02', '专家')",
                "insert into clinic_for_regist (clinic_date, clinic_label, time_desc, registration_limits, appointment_limits, current_no) values (to_date('" + DateTime.Today.ToString("yyyy-MM-dd") + "','yyyy-mm-dd'), '内科普通', '上午', 10, 5, 0)");
            // With no doctor number the expected count is 3, matching U01's two rows plus U02's
            // one. U03 adds none.
            Assert.Equal("3", Text(Enc(Service.GetDoctorScheduleFlag, request.Replace("U01", "")), "response/pageactionout/rowcountall"));
            foreach (string no in new[] { "U01", "U02" })
            {
                Assert.Equal(no, Text(Enc(Service.GetDoctorScheduleFlag, request.Replace("<rowsperpage>10<", "<rowsperpage>1<").Replace("U01", no)), "response/data/data_row/doctorno"));
            }
        }

        [Fact]
        public void GetDoctorScheduleListsTheDoctorsNextDays()
        {
            DateTime day = DateTime.Today.AddDays(3);
            // A single row three days ahead, which the doctor's listing is expected to include
            // with both fees and reserveflag 1.
            Schedule(day, "上午,10,0");

            var reply = Enc(Service.GetDoctorSchedule, "<request>" + Invoker + "<requestdata><doctorno>U01</doctorno></requestdata></request>");

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            Assert.Equal(Id(day, "上午"), Text(reply, "response/data/data_row/scheduleid"));
            Assert.Equal("内科", Text(reply, "response/data/data_row/outptypename"));
            Assert.Equal("10", Text(reply, "response/data/data_row/clinicfee"));
            Assert.Equal("5", Text(reply, "response/data/data_row/registrationfee"));
            Assert.Equal("1", Text(reply, "response/data/data_row/reserveflag"));
        }

        [Fact]
        public void GetScheduleFlagTellsFullFromOpenAndUnknown()
        {
            DateTime day = DateTime.Today.AddDays(1);
            Schedule(day, "上午,10,16", "下午,10,0");
            // flag sends one schedule id. The three calls below cover a full slot, an open slot
            // and a day with no schedule.
            Func<string, System.Xml.XmlDocument> flag = id => Enc(Service.GetScheduleFlag, "<request>" + Invoker + "<requestdata><scheduleid>" + id + "</scheduleid></requestdata></request>");

            Assert.Equal("2", Text(flag(Id(day, "上午")), "response/data/data_row/scheduleflag"));
            var open = flag(Id(day, "下午"));
            Assert.Equal("1", Text(open, "response/returnresult/returncode"));
            Assert.Equal("1", Text(open, "response/data/data_row/scheduleflag"));
            // No row exists the day after, so the expected answer is flag 3 with the message for a
            // wrong or missing schedule id.
            var unknown = flag(Id(day.AddDays(1), "下午"));
            Assert.Equal("成功。排版ID参数有误或没有该排班信息！", Text(unknown, "response/returnresult/errormsg"));
            Assert.Equal("3", Text(unknown, "response/data/data_row/scheduleflag"));
        }

        private static string Order(DateTime day, string time, string name)
        {
            // Booking request for the given slot. The ID number matches the P001 archive the order
            // tests insert. The name then decides acceptance, since a different name with that ID
            // number is refused.
            return "<request>" + Invoker + "<requestdata><reservemobile>13800000000</reservemobile><hospitalid></hospitalid><scheduleid>" + Id(day, time)
                + "</scheduleid><parttimeid>" + time + "</parttimeid><certtypeno>1</certtypeno><patientidcard>110101199001011234</patientidcard><patientname>" + name
                + "</patientname><patientsex>男</patientsex><patientbirthday>1990-01-01</patientbirthday><medicalrecord></medicalrecord><contactphone>13800000000</contactphone>"
                + "<familyaddress></familyaddress><payregfee>0</payregfee></requestdata></request>";
        }

        [Fact]
        public void NewOrderAllBooksTheNumberForThePatient()
        {
            DateTime day = DateTime.Today;
            Schedule(day, "上午,10,0");
            // registration_num is set to null so the booking must handle an empty count, which it
            // is expected to turn into 1.
            Sql("delete from pat_master_index", "delete from clinic_master", "delete from tb_registrationresolve",
                "insert into pat_master_index (patient_id, name, name_phonetic, sex, date_of_birth, id_no, charge_type, create_date) values ('P001', '李四', 'LI SI', '男', to_date('1990-01-01','yyyy-mm-dd'), '110101199001011234', '自费', sysdate)",
                "update clinic_for_regist set registration_num = null");

            var reply = Enc(Service.NewOrderAll, Order(day, "上午", "李四"));

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            string orderid = Text(reply, "response/outputvalues/orderid");
            // orderid is the eight-digit visit date followed by the visit number, and pinkey
            // repeats it.
            string visitNo = orderid.Substring(8);
            Assert.Equal(day.ToString("yyyyMMdd"), orderid.Substring(0, 8));
            Assert.Equal(orderid, Text(reply, "response/outputvalues/pinkey"));
            Assert.Equal("10", Text(reply, "response/outputvalues/clinicfee"));
            Assert.Equal("5", Text(reply, "response/outputvalues/registrationfee"));
            Assert.Equal("0", Text(reply, "response/outputvalues/payregfee"));
            // clinic_charge 15 = registration 5 + clinic 10, and the age is the year difference
            // from 1990. clinic_no is the date followed by the visit number padded to four digits,
            // so visit 3 ends in 0003.
            Assert.Equal(visitNo + "|P001|李四|" + (DateTime.Now.Year - 1990) + "|专家|D01|U01|1|15|0|1|" + day.ToString("yyyyMMdd") + visitNo.PadLeft(4, '0'),
                Scalar("select visit_no||'|'||patient_id||'|'||name||'|'||age||'|'||clinic_type||'|'||visit_dept||'|'||doctor||'|'||registration_status||'|'||clinic_charge||'|'||serial_no||'|'||serial_no_actual||'|'||clinic_no from clinic_master"));
            Assert.Equal("1|1", Scalar("select current_no||'|'||registration_num from clinic_for_regist"));
            Assert.Equal(visitNo + "|上午", Scalar("select visit_no||'|'||visit_text from tb_registrationresolve"));
            Assert.Equal("1990-01-01", Scalar("select to_char(date_of_birth,'yyyy-mm-dd') from pat_master_index"));
        }

        [Fact]
        public void NewOrderAllGivesBookingsAtOnceTheirOwnNumbers()
        {
            Schedule(DateTime.Today, "上午,10,0");
            Sql("delete from pat_master_index", "delete from clinic_master", "delete from tb_registrationresolve",
                "insert into pat_master_index (patient_id, name, name_phonetic, sex, date_of_birth, id_no, charge_type, create_date) values ('P001', '李四', 'LI SI', '男', to_date('1990-01-01','yyyy-mm-dd'), '110101199001011234', '自费', sysdate)");
            string order = Order(DateTime.Today, "上午", "李四");

            // Four bookings of the same slot run at once, each through its own PortForm instance.
            System.Threading.Tasks.Parallel.For(0, 4, i => Enc(new PortForm().NewOrderAll, order));

            // All four must get distinct serial_no and serial_no_actual values and bring
            // current_no to 4. clinic_for_regist holds one row, so joining it does not multiply
            // the counts.
            Assert.Equal("4|4|4", Scalar("select count(distinct serial_no)||'|'||count(distinct serial_no_actual)||'|'||max(current_no) from clinic_master, clinic_for_regist"));
        }

        [Fact]
        public void NewOrderAllRefusesFullOrStoppedSchedulesAndUnknownPatients()
        {
            DateTime day = DateTime.Today.AddDays(1);
            // Three slots: 上午 is full with 16 called against 10, 停诊 is open by its numbers but
            // named as stopped, and 下午 is open.
            Schedule(day, "上午,10,16", "停诊,10,0", "下午,10,0");
            Sql("delete from pat_master_index", "delete from clinic_master",
                "insert into pat_master_index (patient_id, name, name_phonetic, sex, date_of_birth, id_no, charge_type, create_date) values ('P001', '李四', 'LI SI', '男', to_date('1990-01-01','yyyy-mm-dd'), '110101199001011234', '自费', sysdate)");

            var full = Enc(Service.NewOrderAll, Order(day, "上午", "李四"));
            Assert.Equal("0", Text(full, "response/returnresult/returncode"));
            Assert.Equal("当前该排版已经超出限号，不允许生成新的订单（挂号）！", Text(full, "response/returnresult/errormsg"));
            var stopped = Enc(Service.NewOrderAll, Order(day, "停诊", "李四"));
            Assert.Equal("当前该排版已经停诊，不允许生成新的订单（挂号）！", Text(stopped, "response/returnresult/errormsg"));
            // 下午 is open, but the name differs from the P001 archive that has this ID number, so
            // the booking is refused.
            var nobody = Enc(Service.NewOrderAll, Order(day, "下午", "王五"));
            Assert.Equal("0", Text(nobody, "response/returnresult/returncode"));
            Assert.Equal("挂号失败！医保卡不允许线上挂号，请新建一张自费就诊卡挂号!", Text(nobody, "response/returnresult/errormsg"));
            // None of the three refusals wrote a clinic_master row.
            Assert.Equal("0", Scalar("select count(*) from clinic_master"));
        }

        [Fact]
        public void CheckLockReadsTheOrdersStatus()
        {
            // Two orders on one visit date, visit numbers 7 and 8, at status 1 and 4.
            Sql("delete from clinic_master",
                "insert into clinic_master (visit_date, visit_no, registration_status) values (to_date('2026-01-05','yyyy-mm-dd'), 7, 1)",
                "insert into clinic_master (visit_date, visit_no, registration_status) values (to_date('2026-01-05','yyyy-mm-dd'), 8, 4)");
            Func<string, System.Xml.XmlDocument> check = id => Enc(Service.CheckLock, "<request>" + Invoker + "<requestdata><orderid>" + id + "</orderid></requestdata></request>");

            // Each orderid is the visit date's eight digits plus the visit number. Visit 7 at
            // status 1 reads lockflag 0, visit 8 at status 4 reads lockflag 1, and visit 9 has no
            // row.
            var locked = check("202601057");
            Assert.Equal("1", Text(locked, "response/returnresult/returncode"));
            Assert.Equal("0", Text(locked, "response/outputvalues/lockflag"));
            Assert.Equal("1", Text(check("202601058"), "response/outputvalues/lockflag"));
            var unknown = check("202601059");
            Assert.Equal("0", Text(unknown, "response/returnresult/returncode"));
            Assert.Equal("失败，未查找到改订单！", Text(unknown, "response/returnresult/errormsg"));
        }

        [Fact]
        public void CancelOrderReturnsTheNumber()
        {
            // One booked order at status 1, with operator 9328.
            Sql("delete from clinic_master", "delete from clinic_returned_acct",
                "insert into clinic_master (visit_date, visit_no, clinic_label, visit_time_desc, patient_id, name, regist_fee, clinic_fee, other_fee, operator, registration_status) "
                + "values (to_date('2026-01-05','yyyy-mm-dd'), 7, '内科专家', '上午', 'P001', '李四', 5, 10, 0, '9328', 1)");
            Func<string, System.Xml.XmlDocument> cancel = id => Enc(Service.CancelOrder, "<request>" + Invoker
                + "<requestdata><orderid>" + id + "</orderid><pinkey>" + id + "</pinkey><cancelreason>不去了</cancelreason><operator>13800000000</operator></requestdata></request>");

            var reply = cancel("202601057");

            Assert.Equal("1", Text(reply, "response/returnresult/returncode"));
            Assert.Equal("成功（退号）", Text(reply, "response/returnresult/errormsg"));
            // Cancelling moves the status from 1 to 4 and copies the order into
            // clinic_returned_acct.
            Assert.Equal("4", Scalar("select registration_status from clinic_master"));
            // returned_operator holds the order's own operator 9328, not the phone sent as
            // operator, and pay_way is the literal asserted here.
            Assert.Equal("2026-01-05|7|内科专家|上午|P001|李四|5|10|9328|微信", Scalar("select to_char(visit_date,'yyyy-mm-dd')||'|'||visit_no||'|'||clinic_label||'|'||time_desc||'|'||patient_id||'|'||patient_name||'|'||regist_fee||'|'||clinic_fee||'|'||returned_operator||'|'||pay_way from clinic_returned_acct"));
            // A second cancel of the same order fails and writes no second returned row.
            Assert.Equal("0", Text(cancel("202601057"), "response/returnresult/returncode"));
            Assert.Equal("1", Scalar("select count(*) from clinic_returned_acct"));
            var unknown = cancel("202601059");
            Assert.Equal("0", Text(unknown, "response/returnresult/returncode"));
            Assert.Equal("失败（退号）", Text(unknown, "response/returnresult/errormsg"));
        }

        [Fact]
        public void EveryAppointmentMethodRefusesAWrongPassword()
        {
            string invoker = "<request><invoker><requestid>YOUR_ID</requestid><password>bad</password></invoker>";
            string page = "<pageactionin><currentpagenum>1</currentpagenum><rowsperpage>10</rowsperpage></pageactionin>";
            // One requestdata carries a schedule id, a doctor number and an order id, so the same
            // body fits every method in the list.
            string data = "<requestdata><scheduleid>" + Id(DateTime.Today, "上午") + "</scheduleid><doctorno>U01</doctorno><orderid>202601057</orderid></requestdata></request>";
            Func<string, string>[] methods = { Service.GetScheduleList, Service.GetSchedulePartTime, Service.GetDoctorList, Service.GetDoctorScheduleFlag,
                Service.GetDoctorSchedule, Service.GetScheduleFlag, Service.NewOrderAll, Service.CheckLock, Service.CancelOrder };
            // Each of the nine methods must refuse the bad password with returncode 0 and the
            // mismatch message.
            foreach (var method in methods)
            {
                var reply = Enc(method, invoker + page + data);
                Assert.Equal("0", Text(reply, "response/returnresult/returncode"));
                Assert.Equal("访问用户名和密码不一致！", Text(reply, "response/returnresult/errormsg"));
            }
        }
    }
}
