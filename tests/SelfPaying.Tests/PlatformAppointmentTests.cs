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
            string body = "<requestdata><orderid>1</orderid><audopertor>13800000000</audopertor></requestdata></request>";
            var wrong = Enc(Service.RefundGh, "<request><invoker><requestid>YOUR_ID</requestid><password>bad</password></invoker>" + body);
            Assert.Equal("0", Text(wrong, "response/returnresult/returncode"));
            Assert.Equal("访问用户名和密码不一致！", Text(wrong, "response/returnresult/errormsg"));

            var right = Enc(Service.RefundGh, "<request>" + Invoker + body);
            Assert.Equal("返回代码", Text(right, "response/returnresult/returncode"));
        }

        [Fact]
        public void GetScheduleListPagesTheScheduleRows()
        {
            string day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            Sql("delete from clinic_for_regist", "delete from clinic_index", "delete from dept_dict", "delete from staff_dict",
                "delete from clinic_type_setting", "delete from price_list",
                "insert into dept_dict (dept_code, dept_name) values ('D01', '内科')",
                "insert into staff_dict (user_name, name, title) values ('U01', '张医生', '主任医师')",
                "insert into clinic_index (clinic_label, clinic_dept, doctor, clinic_type) values ('内科专家', 'D01', 'U01', '专家')",
                "insert into clinic_type_setting values ('专家', '挂号费', 'P1')",
                "insert into price_list (item_code, price) values ('P1', 5)",
                "insert into clinic_for_regist values (to_date('" + day + "','yyyy-mm-dd'), '内科专家', '上午', 10, 5, 0, 1, 1)",
                "insert into clinic_for_regist values (to_date('" + day + "','yyyy-mm-dd'), '内科专家', '下午', 10, 5, 0, 1, 1)");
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
        }
    }
}
