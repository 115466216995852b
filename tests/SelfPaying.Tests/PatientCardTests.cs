/*
 * Exercises the patient-card service calls end to end against the database. Tests that touch data
 * first reset the card, archive and prepayment tables through Clear and seed rows with the
 * Patient, Card and Rcpt SQL builders. Each then sends a plain XML request through Plain and
 * checks reply fields with Text and stored rows with Scalar. Pay builds the payment List fragment
 * that creation and top-up requests carry. The tests share the same tables, so a test's expected
 * counts and balances hold only for the rows its own Clear call seeded.
 */
using System;
using Xunit;

namespace SelfPaying.Tests
{
    /// <summary>Patient archives and cards: card info, passwords, bank cards and card top-up (plain XML).</summary>
    public class PatientCardTests : Caller
    {
        /// <summary>
        /// ID number used by every seeded archive and most requests. Some receipts also use it as
        /// their card_no, so a receipt can be filed under the ID number rather than under a card.
        /// </summary>
        private const string Id = "110101199005031234";

        /// <summary>
        /// Places the five fixed deletes ahead of the given inserts in one array, so a test's seed
        /// rows land in emptied tables. With no arguments it only empties the tables. The inserts
        /// are copied from index 5 because the deletes fill slots 0 to 4.
        /// </summary>
        private static void Clear(params string[] inserts)
        {
            string[] all = new string[5 + inserts.Length];
            new[] { "delete from pat_card_memo", "delete from medical_card_memo", "delete from pat_master_index",
                "delete from prepayment_rcpt", "delete from prepayment_rcpt_extend1" }.CopyTo(all, 0);
            inserts.CopyTo(all, 5);
            Sql(all);
        }

        /// <summary>
        /// SQL for one pat_card_memo row. Everything except the patient, card number and card type
        /// is fixed, so every seeded patient has the same name, sex, birth date, ID number, charge
        /// type and phone, which the QueryCardInfo assertions read back.
        /// </summary>
        private static string Patient(string patientId, string cardNo, string cardType)
        {
            return "insert into pat_card_memo (patient_id, card_no, card_type, name, sex, date_of_birth, id_no, charge_type, phone_number) values ('"
                + patientId + "', '" + cardNo + "', '" + cardType + "', '张三', '男', to_date('1990-05-03','yyyy-mm-dd'), '" + Id + "', '自费', '13800000000')";
        }

        /// <summary>
        /// SQL for one medical_card_memo row. account_status is the value the tests vary: 0 for
        /// cards the lookups should find, and 1 for the cards UnknownPatientsAndCardsAreRefused
        /// expects to be refused.
        /// </summary>
        private static string Card(string patientId, string cardNo, string cardType, string status)
        {
            return "insert into medical_card_memo (patient_id, card_no, card_type, account_status) values ('" + patientId + "', '" + cardNo + "', '" + cardType + "', '" + status + "')";
        }

        /// <summary>
        /// SQL for one prepayment_rcpt row with the amount unquoted as a number. usedFlag and the
        /// card number decide whether the tests expect the receipt to count toward a balance.
        /// </summary>
        private static string Rcpt(string patientId, string cardNo, string rcptNo, int amount, string usedFlag)
        {
            return "insert into prepayment_rcpt (patient_id, card_no, rcpt_no, amount, used_flag, visit_id, transact_date) values ('"
                + patientId + "', '" + cardNo + "', '" + rcptNo + "', " + amount + ", '" + usedFlag + "', 0, sysdate)";
        }

        /// <summary>
        /// Wraps a single payment Item in its own List element. A request carrying two payments, as
        /// in DoPrePayTopsUpTheBoundCard, therefore holds two List elements side by side. pos is a
        /// pipe-separated string; the tests later find its second and last fields in
        /// prepayment_rcpt_extend1.
        /// </summary>
        private static string Pay(string payTypeId, string amount, string pos)
        {
            return "<List><Item><PayTypeID>" + payTypeId + "</PayTypeID><Amount>" + amount + "</Amount><POSTransNo>" + pos + "</POSTransNo></Item></List>";
        }

        [Fact]
        public void QueryHISTimeAnswersTheDatabaseTime()
        {
            var reply = Plain(Service.QueryHISTime, "<Request><TransCode>1001</TransCode><UserID>K01</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            DateTime his = DateTime.ParseExact(Text(reply, "response/HISDateTime"), "yyyy-MM-dd HH:mm:ss", null);
            // Only checks that the HIS time parses in the exact format and lies within a day of
            // the local clock, so a modest clock or zone difference still passes.
            Assert.True(Math.Abs((his - DateTime.Now).TotalHours) < 24);
        }

        [Fact]
        public void QueryCardInfoFindsThePatientByPhoneAndIdNumber()
        {
            // Three receipts are seeded: 100 unused and 20 used, both filed under the ID number,
            // and 7 unused on card C1. The expected Balance of 7 means only R3 counts here, so
            // both receipts under the ID number are left out.
            Clear(Patient("P1", "C1", "门诊卡"), Card("P1", "C1", "门诊卡", "0"),
                Rcpt("P1", Id, "R1", 100, "0"), Rcpt("P1", Id, "R2", 20, "1"), Rcpt("P1", "C1", "R3", 7, "0"));

            string request = "<Request><TransCode>1002</TransCode><PhoneNO>13800000000</PhoneNO><IDCardNO>" + Id
                + "</IDCardNO><DocumentType>1</DocumentType><Password></Password><UserID>K01</UserID></Request>";
            var reply = Plain(Service.QueryCardInfo, request);

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("P1", Text(reply, "response/PatientID"));
            Assert.Equal("张三", Text(reply, "response/PatientName"));
            Assert.Equal("男", Text(reply, "response/PatientSexID"));
            Assert.Equal(Id, Text(reply, "response/IDCardNO"));
            Assert.Equal("7", Text(reply, "response/Balance"));
            // The birthday is compared with the local culture's default DateTime text, so the
            // reply must use that same format.
            Assert.Equal(new DateTime(1990, 5, 3).ToString(), Text(reply, "response/Birthday"));
            // Whole years of age, with one subtracted while this year's birthday is still ahead.
            Assert.Equal((DateTime.Today.Year - 1990 - (DateTime.Today < new DateTime(DateTime.Today.Year, 5, 3) ? 1 : 0)).ToString(), Text(reply, "response/PatientAge"));
            Assert.Equal("0", Text(reply, "response/CardStatus"));
            Assert.Equal("13800000000", Text(reply, "response/Mobile"));
            Assert.Equal("C1", Text(reply, "response/CardNO"));
            Assert.Equal("", Text(reply, "response/BankCardNO"));
            Assert.Equal("自费", Text(reply, "response/FeeType"));

            // Moves the birth date to one day short of thirty years ago, so the thirtieth birthday
            // is tomorrow and the age must come out as 29, not the 30 a plain year difference
            // gives. The update has no where clause and touches every row, but only P1's row was
            // seeded.
            Sql("update pat_card_memo set date_of_birth = to_date('" + DateTime.Today.AddYears(-30).AddDays(1).ToString("yyyy-MM-dd") + "','yyyy-mm-dd')");
            Assert.Equal("29", Text(Plain(Service.QueryCardInfo, request), "response/PatientAge"));
        }

        [Fact]
        public void CheckCardPasswordNeedsNoPassword()
        {
            // Password 1 is sent and ResultCode 0 is still expected: the call answers with its
            // message rather than checking anything.
            var reply = Plain(Service.CheckCardPassword, "<Request><TransCode>1003</TransCode><CardTypeID>1</CardTypeID><CardNO>C1</CardNO><Password>1</Password><UserID>K01</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("当前HIS中无密码机制，无需验证！", Text(reply, "response/ErrorMsg"));
        }

        [Fact]
        public void CreateCardInfoMakesTheArchiveCardAndPrepayment()
        {
            // No seed rows, so the patient is brand new and the reply has to mint both the patient
            // id and the serial.
            Clear();
            string request = "<Request><TransCode>1004</TransCode><CardTypeID>1</CardTypeID><CardNO>C9</CardNO><PatientName>李四</PatientName>"
                + "<PatientSexID>2</PatientSexID><Birthday>1985-02-01</Birthday><PatientAge>40</PatientAge><IDCardNO>" + Id + "</IDCardNO>"
                + "<Address></Address><Mobile>13900000000</Mobile><Password></Password><UserID>K01</UserID><Amount>50</Amount>"
                + Pay("1", "50", "1|POS1|B1|REF1|T1|BUS1|20240101|101010") + "</Request>";

            var reply = Plain(Service.CreateCardInfo, request);

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            string patientId = Text(reply, "response/PatientID");
            Assert.Matches("^Z[0-9]{8}$", patientId);
            string serial = Text(reply, "response/TranSerialNO");
            // TranSerialNO is a comma-terminated list of receipt numbers, one per payment. With
            // one payment it is ZZ plus six digits and a trailing comma, which the lookups below
            // strip with TrimEnd.
            Assert.Matches("^ZZ[0-9]{6},$", serial);
            Assert.Equal("50", Text(reply, "response/Balance"));
            // PatientSexID 2 is expected in pat_card_memo as the sex text, not the code. The
            // archive also goes into pat_master_index with the sent birth date and ID number.
            Assert.Equal("李四|女|13900000000", Scalar("select name || '|' || sex || '|' || phone_number from pat_card_memo where patient_id = '" + patientId + "' and card_no = 'C9'"));
            Assert.Equal("1985-02-01", Scalar("select to_char(date_of_birth, 'yyyy-mm-dd') from pat_master_index where patient_id = '" + patientId + "' and id_no = '" + Id + "'"));
            Assert.Equal("门诊卡|0", Scalar("select card_type || '|' || account_status from medical_card_memo where patient_id = '" + patientId + "' and card_no = 'C9'"));
            // PayTypeID 1 is expected as the pay way asserted here, and the receipt carries the
            // new card number.
            Assert.Equal("自银行卡|交款|C9", Scalar("select pay_way || '|' || transact_type || '|' || card_no from prepayment_rcpt where rcpt_no = '" + serial.TrimEnd(',') + "'"));
            // The extension row is keyed by the same receipt number. POS1 and 101010 are the
            // second and last fields of the pos string passed to Pay.
            Assert.Equal(serial.TrimEnd(',') + "|POS1|101010", Scalar("select pre1_rcpt_no || '|' || pre1_pos_no || '|' || pre1_time from prepayment_rcpt_extend1 where pre1_id = '" + serial.TrimEnd(',') + "'"));
        }

        [Fact]
        public void DoCreateCardNOAnswersACardNumber()
        {
            var reply = Plain(Service.DoCreateCardNO, "<Request><TransCode>1005</TransCode><UserID>K01</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            // The card number answered is the fixed string of eight zeros.
            Assert.Equal("00000000", Text(reply, "response/CardNO"));
        }

        [Fact]
        public void CreateCardInfoWithNoCardMakesTheMasterIndex()
        {
            Clear();
            var reply = Plain(Service.CreateCardInfoWithNoCard, "<Request><TransCode>1006</TransCode><PatientName>王五</PatientName><PatientSexID>1</PatientSexID>"
                + "<Birthday>1970-12-31</Birthday><IDCardNO>" + Id + "</IDCardNO><Mobile>13700000000</Mobile><UserID>K01</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("新建档案", Text(reply, "response/ErrorMsg"));
            // Without a card, the ID number itself serves as CardNO, with CardTypeID 2.
            Assert.Equal("2", Text(reply, "response/CardTypeID"));
            Assert.Equal(Id, Text(reply, "response/CardNO"));
            string patientId = Text(reply, "response/PatientID");
            Assert.Matches("^Z[0-9]{8}$", patientId);
            Assert.Equal("0", Text(reply, "response/Balance"));
            // Here sex is stored as the code 1 as sent, unlike CreateCardInfo, which stores the
            // text. Mobile lands in next_of_kin_phone, and UserID becomes the operator.
            Assert.Equal("王五|1|13700000000|K01", Scalar("select name || '|' || sex || '|' || next_of_kin_phone || '|' || operator from pat_master_index where patient_id = '" + patientId + "'"));

            // A second patient sent without IDCardNO must still get an archive.
            var noId = Plain(Service.CreateCardInfoWithNoCard, "<Request><TransCode>1006</TransCode><PatientName>赵六</PatientName><PatientSexID>1</PatientSexID>"
                + "<Birthday>1970-12-31</Birthday><Mobile>13700000001</Mobile><UserID>K01</UserID></Request>");
            Assert.Equal("0", Text(noId, "response/ResultCode"));
            Assert.Equal("赵六", Scalar("select name from pat_master_index where patient_id = '" + Text(noId, "response/PatientID") + "'"));
        }

        [Fact]
        public void UpdateCardInfoRewritesTheArchive()
        {
            // Both archives share the same ID number, so P2 staying untouched shows the update is
            // scoped by PatientID.
            Clear(Patient("P1", "C1", "门诊卡"), Patient("P2", "C2", "门诊卡"));

            var reply = Plain(Service.UpdateCardInfo, "<Request><TransCode>1007</TransCode><CardTypeID>1</CardTypeID><CardNO>C1</CardNO><PatientID>P1</PatientID>"
                + "<PatientName>张三丰</PatientName><PatientSexID>2</PatientSexID><Birthday>1991-06-07</Birthday><IDCardNO>110101199106070000</IDCardNO>"
                + "<Mobile>13600000000</Mobile><Password></Password><UserID>K02</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("张三丰|女|1991-06-07|110101199106070000|13600000000|K02",
                Scalar("select name || '|' || sex || '|' || to_char(date_of_birth, 'yyyy-mm-dd') || '|' || id_no || '|' || phone_number || '|' || operator from pat_card_memo where patient_id = 'P1'"));
            Assert.Equal("张三", Scalar("select name from pat_card_memo where patient_id = 'P2'"));
        }

        [Fact]
        public void ChenkUserHaveCardListsThePatientsCards()
        {
            // The card is at status 1, yet the listing still returns it with CardStatus 1.
            Clear(Patient("P1", "C1", "门诊卡"), Card("P1", "C1", "门诊卡", "1"));

            var reply = Plain(Service.ChenkUserHaveCard, "<Request><TransCode>1008</TransCode><IDCardNO>" + Id + "</IDCardNO><UserID>K01</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("C1", Text(reply, "response/List/Item/CardNO"));
            Assert.Equal("1", Text(reply, "response/List/Item/CardStatus"));
        }

        [Fact]
        public void BindBankCardAddsTheCardOnce()
        {
            Clear(Patient("P1", "C1", "门诊卡"));
            string request = "<Request><TransCode>1009</TransCode><CardTypeID>4</CardTypeID><CardNO>6222000011112222</CardNO><PatientName>张三</PatientName>"
                + "<IDCardNO>" + Id + "</IDCardNO><UserID>K01</UserID></Request>";

            var reply = Plain(Service.BindBankCard, request);

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            // A newly bound bank card is expected at account_status 0, with the UserID as
            // operator_no and zero money.
            Assert.Equal("银行卡|0|K01|0", Scalar("select card_type || '|' || account_status || '|' || operator_no || '|' || card_money from medical_card_memo where patient_id = 'P1' and card_no = '6222000011112222'"));

            // Binding the same card again is refused and adds no row. The count of 1 holds because
            // Clear seeded no other card.
            var again = Plain(Service.BindBankCard, request);
            Assert.Equal("-1", Text(again, "response/ResultCode"));
            Assert.Equal("该患者的改银行卡已经绑定了！", Text(again, "response/ErrorMsg"));
            Assert.Equal("1", Scalar("select count(*) from medical_card_memo"));
        }

        [Fact]
        public void UnBindBankCardDeletesTheCard()
        {
            Clear(Patient("P1", "C1", "门诊卡"), Card("P1", "C1", "门诊卡", "0"), Card("P1", "B1", "银行卡", "0"));

            var reply = Plain(Service.UnBindBankCard, "<Request><TransCode>1010</TransCode><CardTypeID>4</CardTypeID><CardNO>B1</CardNO><IDCardNO>" + Id + "</IDCardNO><UserID>K01</UserID></Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            // wm_concat over the remaining card numbers gives C1, so only bank card B1 was removed
            // and the outpatient card was kept.
            Assert.Equal("C1", Scalar("select wm_concat(card_no) from medical_card_memo"));
        }

        [Fact]
        public void DoPrePayTopsUpTheBoundCard()
        {
            // Starting balance: R0 holds 5 unused and R9 holds 9 used, both on B1. After paying
            // 100 and 20, Balance 125 = 5 + 100 + 20, so the used receipt is left out.
            Clear(Patient("P1", "C1", "门诊卡"), Card("P1", "B1", "银行卡", "0"), Rcpt("P1", "B1", "R0", 5, "0"), Rcpt("P1", "B1", "R9", 9, "1"));

            var reply = Plain(Service.DoPrePay, "<Request><TransCode>1011</TransCode><CardTypeID>4</CardTypeID><CardNO>B1</CardNO><PatientID>P1</PatientID><UserID>K01</UserID>"
                + Pay("1", "100", "1|POS1|B1|REF1|T1|BUS1|20240101|101010") + Pay("7", "20", "") + "</Request>");

            Assert.Equal("0", Text(reply, "response/ResultCode"));
            // One serial per payment Item, in request order. serials[0] is the 100 paid with
            // PayTypeID 1, and serials[1] is the 20 paid with PayTypeID 7.
            string[] serials = Text(reply, "response/TranSerialNO").TrimEnd(',').Split(',');
            Assert.Equal(2, serials.Length);
            Assert.Equal("125", Text(reply, "response/Balance"));
            // PayTypeID 7 is expected as the pay way asserted here, written to both pay_way and
            // bank.
            Assert.Equal("自微信|自微信|20|交款|K01", Scalar("select pay_way || '|' || bank || '|' || amount || '|' || transact_type || '|' || operator_no from prepayment_rcpt where rcpt_no = '" + serials[1] + "'"));
            // Only the first payment had a pos string, and its extension row holds that string's
            // second and last fields.
            Assert.Equal("POS1|101010", Scalar("select pre1_pos_no || '|' || pre1_time from prepayment_rcpt_extend1 where pre1_id = '" + serials[0] + "'"));
        }

        [Fact]
        public void CreatingAnArchiveTwiceAnswersTheOneThere()
        {
            // The patient already exists in all three tables, with receipts of 30 unused on C1 and
            // 12 used under the ID number.
            Clear(Patient("P1", "C1", "门诊卡"), Card("P1", "C1", "门诊卡", "0"), Rcpt("P1", "C1", "R1", 30, "0"), Rcpt("P1", Id, "R2", 12, "1"),
                "insert into pat_master_index (patient_id, id_no, name) values ('P1', '" + Id + "', '张三')");

            string request = "<Request><TransCode>1004</TransCode><CardTypeID>1</CardTypeID><CardNO>C1</CardNO><PatientName>张三</PatientName>"
                + "<PatientSexID>1</PatientSexID><Birthday>1990-05-03</Birthday><IDCardNO>" + Id + "</IDCardNO><Mobile>13800000000</Mobile><UserID>K01</UserID></Request>";
            var card = Plain(Service.CreateCardInfo, request);
            // A repeat creation answers -1 but still names the existing patient. Its Balance of 42
            // = 30 + 12 counts both receipts, including the used one filed under the ID number.
            Assert.Equal("-1", Text(card, "response/ResultCode"));
            Assert.Equal("P1", Text(card, "response/PatientID"));
            Assert.Equal("42", Text(card, "response/Balance"));

            var noCard = Plain(Service.CreateCardInfoWithNoCard, "<Request><TransCode>1006</TransCode><PatientName>张三</PatientName><PatientSexID>1</PatientSexID>"
                + "<Birthday>1990-05-03</Birthday><IDCardNO>" + Id + "</IDCardNO><UserID>K01</UserID></Request>");
            // The no-card path instead reports the existing data with Balance 30, which is only
            // the unused C1 receipt. It adds no second pat_master_index row.
            Assert.Equal("原有数据", Text(noCard, "response/ErrorMsg"));
            Assert.Equal("P1", Text(noCard, "response/PatientID"));
            Assert.Equal("30", Text(noCard, "response/Balance"));
            Assert.Equal("1", Scalar("select count(*) from pat_master_index"));

            // With every receipt deleted, the archive is still found as existing, so the duplicate
            // answer does not depend on prepayments.
            Sql("delete from prepayment_rcpt");
            var unpaid = Plain(Service.CreateCardInfo, request);
            Assert.Equal("-1", Text(unpaid, "response/ResultCode"));
            Assert.Equal("P1", Text(unpaid, "response/PatientID"));
        }

        [Fact]
        public void CreateCardInfoGivesAKnownPatientWithoutACardOne()
        {
            // Only a pat_card_memo row exists, with no medical card and no pat_master_index row.
            Clear(Patient("P1", "C1", "门诊卡"));

            var reply = Plain(Service.CreateCardInfo, "<Request><TransCode>1004</TransCode><CardTypeID>1</CardTypeID><CardNO>C1</CardNO><PatientName>张三</PatientName>"
                + "<PatientSexID>1</PatientSexID><Birthday>1990-05-03</Birthday><IDCardNO>" + Id + "</IDCardNO><UserID>K01</UserID>"
                + Pay("0", "30", "") + "</Request>");

            // Creation succeeds by reusing P1 instead of minting an id. It adds the medical card,
            // leaves pat_card_memo at one row and records PayTypeID 0 as the cash pay way.
            Assert.Equal("0", Text(reply, "response/ResultCode"));
            Assert.Equal("P1", Text(reply, "response/PatientID"));
            Assert.Equal("30", Text(reply, "response/Balance"));
            Assert.Equal("门诊卡", Scalar("select card_type from medical_card_memo where patient_id = 'P1' and card_no = 'C1'"));
            Assert.Equal("1", Scalar("select count(*) from pat_card_memo"));
            Assert.Equal("自现金", Scalar("select pay_way from prepayment_rcpt where patient_id = 'P1'"));
        }

        [Fact]
        public void UnknownPatientsAndCardsAreRefused()
        {
            // Both cards carry account_status 1. The requests below omit TransCode and UserID.
            Clear(Patient("P1", "C1", "门诊卡"), Card("P1", "C1", "门诊卡", "1"), Card("P1", "B1", "银行卡", "1"));

            // Phone and ID number match P1's archive, yet the lookup is expected to fail while
            // both cards are at status 1.
            var info = Plain(Service.QueryCardInfo, "<Request><PhoneNO>13800000000</PhoneNO><IDCardNO>" + Id + "</IDCardNO><DocumentType>1</DocumentType></Request>");
            Assert.Equal("-1", Text(info, "response/ResultCode"));
            Assert.Equal("未查找到患者信息！", Text(info, "response/ErrorMsg"));

            var update = Plain(Service.UpdateCardInfo, "<Request><CardTypeID>1</CardTypeID><CardNO>C1</CardNO><PatientID>P2</PatientID><PatientName>X</PatientName>"
                + "<PatientSexID>1</PatientSexID><Birthday>1990-05-03</Birthday></Request>");
            Assert.Equal("实名认证失败，当前未查询到需要修改的患者信息！", Text(update, "response/ErrorMsg"));

            var have = Plain(Service.ChenkUserHaveCard, "<Request><IDCardNO>110101000000000000</IDCardNO></Request>");
            Assert.Equal("该患者还未发卡！", Text(have, "response/ErrorMsg"));

            var bind = Plain(Service.BindBankCard, "<Request><CardTypeID>4</CardTypeID><CardNO>B2</CardNO><IDCardNO>110101000000000000</IDCardNO></Request>");
            Assert.Equal("银行卡绑定失败,当前没有患者的档案信息！", Text(bind, "response/ErrorMsg"));

            var unbind = Plain(Service.UnBindBankCard, "<Request><CardTypeID>4</CardTypeID><CardNO>B2</CardNO><IDCardNO>" + Id + "</IDCardNO></Request>");
            Assert.Equal("该患者还没有绑定这个卡，无需银行卡解绑！", Text(unbind, "response/ErrorMsg"));

            // B1 is P1's bank card but at status 1, and the top-up is refused with the message for
            // a card the patient lacks.
            var pay = Plain(Service.DoPrePay, "<Request><CardTypeID>4</CardTypeID><CardNO>B1</CardNO><PatientID>P1</PatientID>" + Pay("1", "10", "") + "</Request>");
            Assert.Equal("门诊充值失败，该患者没有这个需要充值的银行卡！", Text(pay, "response/ErrorMsg"));

            // Binding without CardTypeID fails. The final counts show that none of these refusals
            // wrote a receipt or a card.
            var noType = Plain(Service.BindBankCard, "<Request><CardNO>B2</CardNO><IDCardNO>" + Id + "</IDCardNO></Request>");
            Assert.Equal("-1", Text(noType, "response/ResultCode"));
            Assert.Equal("0", Scalar("select count(*) from prepayment_rcpt"));
            Assert.Equal("2", Scalar("select count(*) from medical_card_memo"));
        }
    }
}
