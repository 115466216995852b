/*
 * Each test sends one literal request through Plain, so both request and reply are unencrypted. It
 * then checks the reply's ResultCode, its exact Chinese message and how many child elements it
 * has. The items of success replies have the checked fields empty. The last test sends an
 * unterminated document to several methods and expects ResultCode -1, with each method still
 * keeping its reply shape.
 */
using System.Xml;
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>
    /// The kiosk's outpatient lists, case histories and invoices, and the HIS bill upload and
    /// reconciliation: each reads only the database clock and answers with its fixed reply shape.
    /// </summary>
    public class ClinicPrintAndBillTests : Caller
    {
        /// <summary>
        /// Counts the nodes that match; unlike Text, it returns 0 instead of failing when the path
        /// matches nothing.
        /// </summary>
        private static int Count(XmlDocument reply, string path)
        {
            return reply.SelectNodes(path).Count;
        }

        [Fact]
        public void QueryClinicPayRecordListAnswersOneBlankItem()
        {
            var reply = Plain(Service.QueryClinicPayRecordList, "<request><TransCode>4001</TransCode><CardTypeID>1</CardTypeID>"
                + "<CardNO>C001</CardNO><BeginDate>2024-01-01</BeginDate><EndDate>2024-01-31</EndDate><UserID>K01</UserID></request>");
            // ResultCode "0" marks success; the failure cases below expect "-1".
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            // The message text is pinned exactly, so any change of wording breaks the test.
            Assert.Equal("成功查询患者未打印的门诊清单列表！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, Count(reply, "response/List/Item"));
            Assert.Equal(8, Count(reply, "response/List/Item/*"));
            Assert.Equal("", Text(reply, "response/List/Item/InvoiceNO"));
            Assert.Equal("", Text(reply, "response/List/Item/ReportPrint"));
        }

        [Fact]
        public void QueryClinicPayRecordDetailAnswersOneBlankBillLine()
        {
            var reply = Plain(Service.QueryClinicPayRecordDetail, "<request><TransCode>4002</TransCode><InvoiceNO>F001</InvoiceNO><UserID>K01</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功查询患者未打印门诊清单的详细信息！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, Count(reply, "response/List/Item"));
            // Ten fields for each bill line, against eight for each list entry.
            Assert.Equal(10, Count(reply, "response/List/Item/*"));
            Assert.Equal("", Text(reply, "response/List/Item/ExecDept"));
        }

        [Fact]
        public void UpdateClinicPayRecordPrintStatusAnswersSuccessOnly()
        {
            var reply = Plain(Service.UpdateClinicPayRecordPrintStatus, "<request><TransCode>4003</TransCode><InvoiceNO>F001</InvoiceNO><UserID>K01</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功更新门诊清单打印状态！", Text(reply, "response/ErrorMsg"));
            // Text has already found ResultCode and ErrorMsg, so a count of 2 means the reply
            // holds nothing else.
            Assert.Equal(2, Count(reply, "response/*"));
        }

        [Fact]
        public void QueryCaseHistoryListAnswersTransCode9001First()
        {
            var reply = Plain(Service.QueryCaseHistoryList, "<request><TransCode>5001</TransCode><PatientID>P001</PatientID><Flag>0</Flag><UserID>K01</UserID></request>");
            // TransCode must be the first child and read 9001 although the request carried 5001,
            // so the reply does not echo the request's code.
            Assert.Equal("TransCode", reply.DocumentElement.FirstChild.Name);
            Assert.Equal("9001", Text(reply, "response/TransCode"));
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功查询患者未打印的门诊病历列表！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, Count(reply, "response/List/Item"));
            Assert.Equal(8, Count(reply, "response/List/Item/*"));
            Assert.Equal("", Text(reply, "response/List/Item/VisitNO"));
        }

        [Fact]
        public void QueryCaseHistoryDetailAnswersOneBlankRecord()
        {
            var reply = Plain(Service.QueryCaseHistoryDetail, "<request><TransCode>5002</TransCode><PatientID>P001</PatientID><Flag>0</Flag>"
                + "<VisitNO>V001</VisitNO><FilePath></FilePath><UserID>K01</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功查询患者未打印门诊清单的详细信息！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, Count(reply, "response/List/Item"));
            // Pins the record at 35 fields; adding or dropping a reply field breaks this test.
            Assert.Equal(35, Count(reply, "response/List/Item/*"));
            Assert.Equal("", Text(reply, "response/List/Item/Diagnosis"));
            Assert.Equal("", Text(reply, "response/List/Item/IDNO"));
        }

        [Fact]
        public void UpdateCaseHistoryPrintStatusAnswersSuccessOnly()
        {
            var reply = Plain(Service.UpdateCaseHistoryPrintStatus, "<request><TransCode>5003</TransCode><VisitNO>V001</VisitNO><UserID>K01</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功更新门诊病历打印状态！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(2, Count(reply, "response/*"));
        }

        [Fact]
        public void QueryInvoiceReportListAnswersOneBlankInvoice()
        {
            var reply = Plain(Service.QueryInvoiceReportList, "<request><TransCode>6001</TransCode><PatientID>P001</PatientID>"
                + "<BeginDate>2024-01-01</BeginDate><EndDate>2024-01-31</EndDate><UserID>K01</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功获取发票打印列表！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(1, Count(reply, "response/List/Item"));
            Assert.Equal(5, Count(reply, "response/List/Item/*"));
            Assert.Equal("", Text(reply, "response/List/Item/isPrint"));
        }

        [Fact]
        public void QueryInvoiceDetailAnswersHeaderAndOneKeyValueItem()
        {
            var reply = Plain(Service.QueryInvoiceDetail, "<request><TransCode>6002</TransCode><PatientID>P001</PatientID><InvoiceID>I001</InvoiceID><UserID>K01</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功获取发票列表详情！", Text(reply, "response/ErrorMsg"));
            // InvoiceSN and payee are header fields directly under response, not fields of an
            // item.
            Assert.Equal("", Text(reply, "response/InvoiceSN"));
            Assert.Equal("", Text(reply, "response/payee"));
            // List must follow the header fields as the last child.
            Assert.Equal("List", reply.DocumentElement.LastChild.Name);
            Assert.Equal(1, Count(reply, "response/List/Item"));
            Assert.Equal("", Text(reply, "response/List/Item/key"));
            Assert.Equal("", Text(reply, "response/List/Item/value"));
        }

        [Fact]
        public void UpdateInvoiceStatusAnswersSuccessOnly()
        {
            var reply = Plain(Service.UpdateInvoiceStatus, "<request><TransCode>6003</TransCode><PatientID>P001</PatientID><InvoiceID>I001</InvoiceID>"
                + "<clinicTrueNO>T001</clinicTrueNO><UserID>K01</UserID></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功更新发票打印状态！", Text(reply, "response/ErrorMsg"));
            Assert.Equal(2, Count(reply, "response/*"));
        }

        [Fact]
        public void QueryInvoiceNoAnswersAnEmptyInvoiceNO()
        {
            var reply = Plain(Service.QueryInvoiceNo, "<request><TransCode>6004</TransCode><Z001>01</Z001></request>");
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功获取发票号！", Text(reply, "response/ErrorMsg"));
            // InvoiceNO must exist as an element although its text is empty, because Text fails on
            // an absent node.
            Assert.Equal("", Text(reply, "response/InvoiceNO"));
        }

        /// <summary>
        /// Fifteen bill attributes on one List element, the same count as the fields of a GetBills
        /// item checked below.
        /// </summary>
        private const string BillAttributes = "TransNO=\"T001\" PatientNO=\"P001\" PatientName=\"张三\" InvoiceNO=\"F001\" OutTransNO=\"O001\" "
            + "BankCardNO=\"6222000000000000\" PosNO=\"POS1\" OperCode=\"K01\" TransDate=\"2024-01-01 10:00:00\" PayTypeID=\"1\" "
            + "TotalFee=\"12.5\" BussType=\"1\" OutTransNoSurce=\"1\" TermianlCode=\"ZZ01\" OperType=\"1\"";

        [Fact]
        public void UploadBillsReadsEveryListElement()
        {
            // Two List elements that differ only in TransNO check that one request can carry
            // several bills.
            var reply = Plain(Service.UploadBills, "<request><TransCode>11001</TransCode><BillDate>2024-01-01</BillDate>"
                + "<List " + BillAttributes + "/><List " + BillAttributes.Replace("T001", "T002") + "/></request>");
            // Here the request and reply codes match, unlike the GetBills reply below.
            Assert.Equal("11001", Text(reply, "response/TransCode"));
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("His 账单上传成功！", Text(reply, "response/ErrorMsg"));
        }

        [Fact]
        public void GetBillsAnswersOneBlankBill()
        {
            var reply = Plain(Service.GetBills, "<request><TransCode>11002</TransCode><BillDate>2024-01-01</BillDate></request>");
            // The request says 11002, but the reply must say 11001, the code UploadBills answers
            // with.
            Assert.Equal("11001", Text(reply, "response/TransCode"));
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("成功获取 His 对账单！", Text(reply, "response/ErrorMsg"));
            // BillDate comes back empty although the request gave one.
            Assert.Equal("", Text(reply, "response/BillDate"));
            Assert.Equal(1, Count(reply, "response/List/Item"));
            Assert.Equal(15, Count(reply, "response/List/Item/*"));
            Assert.Equal("", Text(reply, "response/List/Item/TransNO"));
        }

        [Fact]
        public void UploadBillsRefusesABillWithoutEveryAttribute()
        {
            // Dropping only OperType must turn the whole request into ResultCode -1.
            var missing = Plain(Service.UploadBills, "<request><TransCode>11001</TransCode><BillDate>2024-01-01</BillDate>"
                + "<List " + BillAttributes.Replace("OperType=\"1\"", "") + "/></request>");
            Assert.Equal("11001", Text(missing, "response/TransCode"));
            Assert.Equal("-1", Text(missing, "response/ResultCode"));
            // The exception type name must follow the 系统错误： prefix; StartsWith leaves the rest of
            // the exception text free to vary.
            Assert.StartsWith("系统错误：System.NullReferenceException", Text(missing, "response/ErrorMsg"));

            // Bill values given as child elements instead of attributes get the same -1.
            var children = Plain(Service.UploadBills, "<request><TransCode>11001</TransCode><BillDate>2024-01-01</BillDate>"
                + "<List><TransNO>T001</TransNO></List></request>");
            Assert.Equal("-1", Text(children, "response/ResultCode"));
        }

        [Fact]
        public void MalformedRequestsAnswerTheErrorShapeOfEachMethod()
        {
            // An unterminated document, which no XML parser accepts.
            const string bad = "<request><TransCode>";

            var list = Plain(Service.QueryClinicPayRecordList, bad);
            Assert.Equal("-1", Text(list, "response/ResultCode"));
            Assert.StartsWith("系统错误：", Text(list, "response/ErrorMsg"));
            // Even the error reply keeps the List with exactly one Item.
            Assert.Equal(1, Count(list, "response/List/Item"));

            var caseList = Plain(Service.QueryCaseHistoryList, bad);
            // The error reply still carries the fixed TransCode 9001.
            Assert.Equal("9001", Text(caseList, "response/TransCode"));
            Assert.Equal("-1", Text(caseList, "response/ResultCode"));

            var status = Plain(Service.UpdateInvoiceStatus, bad);
            Assert.Equal("-1", Text(status, "response/ResultCode"));
            // The error reply keeps the same two-element shape as the success reply.
            Assert.Equal(2, Count(status, "response/*"));

            var invoiceNo = Plain(Service.QueryInvoiceNo, bad);
            Assert.Equal("-1", Text(invoiceNo, "response/ResultCode"));
            Assert.StartsWith("系统错误：", Text(invoiceNo, "response/ErrorMsg"));
            // InvoiceNO stays present and empty on failure.
            Assert.Equal("", Text(invoiceNo, "response/InvoiceNO"));

            var bills = Plain(Service.GetBills, bad);
            Assert.Equal("-1", Text(bills, "response/ResultCode"));
            Assert.StartsWith("系统错误：", Text(bills, "response/ErrorMsg"));
            Assert.Equal(1, Count(bills, "response/List/Item"));
        }
    }
}
