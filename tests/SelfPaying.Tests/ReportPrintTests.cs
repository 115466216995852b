/*
 * Exercises the report-printing, print-record and charge-item calls, mostly by sending a minimal
 * request and checking the fixed reply layout. The lab and exam query calls answer success with
 * one empty item or with empty report fields, and the print-status calls answer success.
 * UploadPrintData reads its record from the attributes of the List element and fails when OperType
 * is absent. QueryDrugList is the one call backed by data: it searches price_list by input code
 * prefix and by type, and pages the result.
 */
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>Lab and exam report printing, print-record upload and the charge-item list.</summary>
    public class ReportPrintTests : Caller
    {
        [Fact]
        public void QueryLaboratoryRecordListGivesOneEmptyItem()
        {
            // The list reply holds exactly one Item, and its ReportID is empty.
            var reply = Plain(Service.QueryLaboratoryRecordList, "<request><TransCode>1</TransCode><CardTypeID>1</CardTypeID><CardNO>C1</CardNO><PatientID>P1</PatientID><UserID>U</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Single(reply.SelectNodes("response/List/Item"));
            Assert.Equal("", Text(reply, "response/List/Item/ReportID"));
        }

        [Fact]
        public void QueryLaboratoryDetailAnswersEmptyReportFields()
        {
            var reply = Plain(Service.QueryLaboratoryDetail, "<request><TransCode>1</TransCode><ReportID>R1</ReportID><ReportClass>1</ReportClass><UserID>U</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("", Text(reply, "response/ReportID"));
        }

        [Fact]
        public void UpdateLaboratoryPrintStatusSucceeds()
        {
            var reply = Plain(Service.UpdateLaboratoryPrintStatus, "<request><TransCode>1</TransCode><ReportID>R1</ReportID><ReportClass>1</ReportClass><UserID>U</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功更新检验报告打印状态（his 提取数据）!", Text(reply, "response/ErrorMsg"));
        }

        [Fact]
        public void QueryExaminationRecordListGivesOneEmptyItem()
        {
            var reply = Plain(Service.QueryExaminationRecordList, "<request><TransCode>1</TransCode><CardTypeID>1</CardTypeID><CardNO>C1</CardNO><PatientID>P1</PatientID><UserID>U</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Single(reply.SelectNodes("response/List/Item"));
        }

        [Fact]
        public void QueryExaminationDetailAnswersEmptyReportFields()
        {
            var reply = Plain(Service.QueryExaminationDetail, "<request><TransCode>1</TransCode><ReportID>R1</ReportID><ReportNum>1</ReportNum><UserID>U</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("", Text(reply, "response/ReportID"));
        }

        [Fact]
        public void UpdateExaminationPrintStatusSucceeds()
        {
            var reply = Plain(Service.UpdateExaminationPrintStatus, "<request><TransCode>1</TransCode><ReportID>R1</ReportID><UserID>U</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
        }

        [Fact]
        public void UploadPrintDataTakesCompleteRecordsOnly()
        {
            // The shared attributes lack OperType; the first call adds it and the second leaves it
            // out.
            const string attributes = "TransNO='T1' PatientID='P1' PatientName='张三' CardNO='C1' CardTypeID='1' PaperType='1' BussType='1' Supplier='S' OperCode='O' TransDate='2026-12-14' PrintType='1' TermianlCode='K1'";
            // On success TransCode echoes 6007 and ResultCode is empty.
            var reply = Plain(Service.UploadPrintData, "<request><TransCode>6007</TransCode><RecordDate>2026-12-14</RecordDate><List " + attributes + " OperType='1'/></request>");
            Assert.Equal("6007", Text(reply, "response/TransCode"));
            Assert.Equal("", Text(reply, "response/ResultCode"));

            // Without OperType the reply puts -1 in TransCode and the 系统错误 message in ResultCode.
            var missing = Plain(Service.UploadPrintData, "<request><TransCode>6007</TransCode><RecordDate>2026-12-14</RecordDate><List " + attributes + "/></request>");
            Assert.Equal("-1", Text(missing, "response/TransCode"));
            Assert.StartsWith("系统错误：", Text(missing, "response/ResultCode"));
        }

        [Fact]
        public void UpdatePrintDataSucceeds()
        {
            var reply = Plain(Service.UpdatePrintData, "<request><TransCode>6008</TransCode><TransNO>T1</TransNO><TransDate>2026-12-14</TransDate><PaperType>1</PaperType><PrintType>1</PrintType><OperType>1</OperType><OperCode>O</OperCode><BussType>1</BussType><FileUrl>f</FileUrl><UserID>U</UserID></request>");
            Assert.Equal("6008", Text(reply, "response/TransCode"));
            Assert.Equal("0", Text(reply, "response/ResultCode"));
        }

        private static void PriceRows()
        {
            // Five rows: Y1 to Y3 are live items of classes A and B, Y4 has a stop_date, and F1 is
            // class C; every input code starts with A.
            Sql("delete from price_list",
                "insert into price_list (item_class, item_code, item_name, item_spec, units, input_code, price) values ('A', 'Y1', '阿莫西林', '0.25g', '盒', 'AMXL', 12.5)",
                "insert into price_list (item_class, item_code, item_name, item_spec, units, input_code, price) values ('B', 'Y2', '阿司匹林', '100mg', '盒', 'ASPL', 8)",
                "insert into price_list (item_class, item_code, item_name, item_spec, units, input_code, price) values ('A', 'Y3', '阿奇霉素', '0.5g', '盒', 'AQMS', 20)",
                "insert into price_list (item_class, item_code, item_name, item_spec, units, input_code, price, stop_date) values ('A', 'Y4', '停用药', '1g', '盒', 'ATY', 1, sysdate)",
                "insert into price_list (item_class, item_code, item_name, item_spec, units, input_code, price) values ('C', 'F1', '血常规', '次', '次', 'AXCG', 15)");
        }

        [Fact]
        public void QueryDrugListPagesTheDrugsMatchingThePinyin()
        {
            PriceRows();
            // Type 1 with prefix A counts Y1, Y2 and Y3, leaving out the stopped Y4 and the class
            // C F1.
            var reply = Plain(Service.QueryDrugList, "<Request><TransCode>7001</TransCode><PYCode>A</PYCode><Type>1</Type><Start>2</Start><End>2</End><UserID>U</UserID></Request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("3", Text(reply, "response/Count"));
            Assert.Equal("2", Text(reply, "response/ReturnQty"));
            // Start 2 and End 2 return Y2 and Y3, so ReturnQty is 2, while Start 1 and End 1
            // return a single item.
            Assert.Equal("Y2", Text(reply, "response/List/Item[1]/Code"));
            Assert.Equal("阿奇霉素", Text(reply, "response/List/Item[2]/Name"));
            Assert.Equal("20", Text(reply, "response/List/Item[2]/Price"));
            // The Factory field carries the item_spec, 0.5g for Y3.
            Assert.Equal("0.5g", Text(reply, "response/List/Item[2]/Factory"));
            var page = Plain(Service.QueryDrugList, "<Request><PYCode>A</PYCode><Type>1</Type><Start>1</Start><End>1</End></Request>");
            Assert.Equal("1", Text(page, "response/ReturnQty"));
        }

        [Fact]
        public void QueryDrugListOtherTypesAndFailures()
        {
            PriceRows();
            // Type 2 with prefix AX finds only F1.
            var other = Plain(Service.QueryDrugList, "<Request><PYCode>AX</PYCode><Type>2</Type><Start>1</Start><End>5</End></Request>");
            Assert.Equal("1", Text(other, "response/Count"));
            Assert.Equal("F1", Text(other, "response/List/Item/Code"));

            // A prefix that matches nothing gives ResultCode -1, and TransCode 6008 is returned
            // even though the request sent none.
            var none = Plain(Service.QueryDrugList, "<Request><PYCode>ZZZ</PYCode><Type>1</Type><Start>1</Start><End>5</End></Request>");
            Assert.Equal("-1", Text(none, "response/ResultCode"));
            Assert.Equal("6008", Text(none, "response/TransCode"));

            // Leaving out Start leads to the 系统错误 reply.
            var noStart = Plain(Service.QueryDrugList, "<Request><PYCode>A</PYCode><Type>1</Type><End>5</End></Request>");
            Assert.StartsWith("系统错误：", Text(noStart, "response/ErrorMsg"));
        }
    }
}
