/*
 * Builds the XML request bodies for a hospital service interface: patient card binding and lookup,
 * patient edits, registration, hospital, department and doctor data, schedules and time slots,
 * appointment orders, refunds and outpatient bills. Each method takes no arguments and returns a
 * single verbatim string literal, so nothing is shared between calls and they can be called in any
 * order. Every body has a request root whose invoker element carries requestid and password. After
 * it comes either one requestdata element, or a pageactionin paging section followed by a
 * retrieveargs query section.
 */
namespace DataDLL.PortHandle
{
    /// <summary>
    /// All members are static except EditPatientBase. The returned literals are immutable strings,
    /// so no caller can change the text another caller later receives.
    /// </summary>
    public class GetXml
    {
        /// <summary>
        /// 绑卡
        /// </summary>
        /// <returns></returns>
        public static string CardSignPatient()
        {
            // The verbatim string keeps the source line breaks and indentation inside the XML. The
            // declaration sits directly after the opening quote, so it stays at the very start of
            // the document, where XML requires it. Single quotes in the declaration avoid doubled
            // quote marks inside a verbatim literal. Among the three ext elements, only ext3 is
            // labelled as a mobile number; ext1 and ext2 are labelled as extension information.
            return @"<?xml version='1.0' encoding='UTF-8'?>
              <request>
                   <invoker>
                <requestid>访问者id</requestid>
              <password>调用者密码</password>
              </invoker>
              <requestdata>
                  <cardType>卡类型</cardType>
                  <cardNO>卡号</cardNO>
                  <name>姓名</name>
                  <sex>性别</sex>
                  <dob>生日</dob>
                  <idCode>证件号</idCode>
                  <idType>证件类型</idType>
                  <address>家庭住址</address>
                  <ext1>扩展信息</ext1>
                  <ext2>扩展信息</ext2>
              <ext3>手机号码</ext3>
              </requestdata>
              </request>";
        }
        /// <summary>
        /// 就诊卡查询   卡(新)
        /// </summary>
        /// <returns></returns>
        public static string CheckCardSign()
        {
            // Lowercase utf-8 names the same encoding as UTF-8, because XML encoding names are
            // case-insensitive. The trailing space after the closing request tag is whitespace
            // after the root element, which XML permits. Unlike CardSignPatient, all three ext
            // elements here are labelled as extension information, and only card number and card
            // type identify the card.
            return @"<?xml version='1.0' encoding='utf-8'?>
                  <request>
                    <invoker>
                    <requestid>访问者id</requestid>
                  <password>调用者密码</password>
                      </invoker>
                    <requestdata>
                       <cardNO>卡号</cardNO>
                      <cardType>卡类型</cardType>
                      <ext1>扩展信息</ext1>
                      <ext2>扩展信息</ext2>
                      <ext3>扩展信息</ext3>
                    </requestdata>
                  </request> ";
        }


        /// <summary>
        /// 病人信息修改
        /// </summary>
        /// <returns></returns>
        public string EditPatientBase()
        {
            // This is an instance method, so unlike every other member a caller needs a GetXml
            // object to reach it. Its elements hold literal values rather than labels, for example
            // cardtype 2, sex 1 and idtype 10, and cardno is self-closed, making it empty. XML
            // names are case-sensitive, so cardtype and idcode here are different elements from
            // cardType and idCode in CardSignPatient. Address and phone are sent as familyaddress
            // and mobile.
            return @"<?xml version='1.0' encoding='utf-8'?>
              <request>
                       <invoker>
                 <requestid>访问者id</requestid>
              <password>调用者密码</password>
                    </invoker>
                      <requestdata>
                      <cardtype>2</cardtype>
                      <cardno/>
                      <patientid>3469695b-27a2-4171-9e58-aa9d7ad70754</patientid>
                           <name>张三</name>
                           <sex>1</sex>
                           <dob>1991-03-28</dob>
                           <idcode>110101199103281234</idcode>
                           <idtype>10</idtype>
                           <familyaddress>某省某市</familyaddress>
                           <mobile>13800000000</mobile>
                       </requestdata>
                       </request>";
        }
        /// <summary>
        /// 电子就诊卡注册申请
        /// </summary>
        /// <returns></returns>
        public static string ApplyPatientCard()
        {
            // Carries the same personal fields as CardSignPatient (name, sex, birth date, ID
            // number and type, address, and ext3 labelled as a mobile number). It omits the card
            // type, card number, ext1 and ext2 elements.
            return @"<?xml version='1.0' encoding='utf-8'?>
                  <request>
                      <invoker>
                          <requestid>访问者id</requestid>
                          <password>调用者密码</password>
                      </invoker>
                      <requestdata>
                          <name>姓名</name>
                          <sex>性别</sex>
                          <dob>生日</dob>
                          <idCode>证件号</idCode>
                          <idType>证件类型</idType>
                          <address>家庭住址</address>
                          <ext3>手机号码</ext3>
                      </requestdata>
                  </request>";
        }

        /// <summary>
        /// 获取医院信息
        /// </summary>
        /// <returns></returns>
        public static string GetHospitalInfo()
        {
            // The only query field is begindate, which is labelled as the last-modified time.
            return @"<?xml version='1.0' encoding='utf-8'?>
                <request>
                    <invoker>
                        <requestid>访问者id</requestid>
                        <password>调用者密码</password>
                    </invoker>
                    <requestdata>
                        <begindate>最后修改时间</begindate>
                    </requestdata>
                </request>";
        }

        /// <summary>
        /// 获取科室信息列表
        /// </summary>
        /// <returns></returns>
        public static string GetDeptmentList()
        {
            // Requests page 1 with 100 rows per page. The pageaction, topagenum, begindate and
            // deptcode elements are present but have no text.
            return @"<?xml version='1.0' encoding='utf-8'?>
                        <request>
                            <invoker>
                                <requestid>访问者id</requestid>
                                <password>调用者密码</password>
                            </invoker>
                            <pageactionin>
                                <currentpagenum>1</currentpagenum>
                                <rowsperpage>100</rowsperpage>
                                <pageaction></pageaction>
                                <topagenum></topagenum>
                            </pageactionin>
                            <retrieveargs>
                                <begindate></begindate>
                                <deptcode></deptcode>
                            </retrieveargs>
                        </request>";
        }

        /// <summary>
        /// 获取医生列表
        /// </summary>
        /// <returns></returns>
        public static string GetDoctorList()
        {
            // Indentation here is flush left, which changes only the whitespace text inside the
            // document. It asks for page 1 with pageaction firstpage and 1000 rows per page. The
            // requestid and password texts have spaces inside their tags, and an XML parser keeps
            // that whitespace as part of the element text. The doctorno element holds a fixed
            // literal, and begindate is empty.
            return @"<?xml version='1.0' encoding='utf-8'?>
  <request>
      <invoker>
          <requestid> 访问者id </requestid>
          <password> 调用者密码 </password>
      </invoker>
      <pageactionin>
          <currentpagenum>1</currentpagenum>
          <rowsperpage>1000</rowsperpage>
          <pageaction>firstpage</pageaction>
          <topagenum>1</topagenum>
      </pageactionin>
      <retrieveargs>
          <begindate></begindate>
          <doctorno>CYZWH</doctorno>
      </retrieveargs>
  </request> ";
        }

        /// <summary>
        ///医生分时是否有号查询
        /// </summary>
        /// <returns></returns>
        public static string GetDoctorScheduleFlag()
        {
            // Has the same paging section as the department and doctor lists, but every paging
            // field holds label text. The query is narrowed by department code and doctor number.
            return @"<?xml version='1.0' encoding='utf-8'?>
                <request>
                    <invoker>
                        <requestid>访问者id</requestid>
                        <password>调用者密码</password>
                    </invoker>
                    <pageactionin>
                        <currentpagenum>当前页码</currentpagenum>
                        <rowsperpage>每页行数</rowsperpage>
                        <pageaction>翻页动作</pageaction>
                        <topagenum>翻到哪一页</topagenum>
                    </pageactionin>
                    <retrieveargs>
                        <deptcode>科室代码</deptcode>
                        <doctorno>医生编号</doctorno>
                    </retrieveargs>
                </request>";
        }

        /// <summary>
        /// 获取医生排班信息列表
        /// </summary>
        /// <returns></returns>
        public static string GetDoctorSchedule()
        {
            // Sends doctorno directly under requestdata with no paging section, unlike
            // GetDoctorList, which places doctorno under retrieveargs.
            return @"<?xml version='1.0' encoding='utf-8'?>
                    <request>
                        <invoker>
                            <requestid>访问者id</requestid>
                            <password>调用者密码</password>
                        </invoker>
                        <requestdata>
                            <doctorno>医生编码</doctorno>
                        </requestdata>
                    </request>";
        }


        /// <summary>
        /// 获取日排班是否有号
        /// </summary>
        /// <returns></returns>
        public static string GetScheduleFlag()
        {
            // The space before the closing bracket of the scheduleid start tag is allowed by XML,
            // so the element name is still scheduleid.
            return @"<?xml version='1.0' encoding='utf-8'?>
                <request>
                    <invoker>
                        <requestid>访问者id</requestid>
                        <password>调用者密码</password>
                    </invoker>
                    <requestdata>
                        <scheduleid >排班ID</scheduleid>
                    </requestdata>
                </request>";
        }

        /// <summary>
        /// 获取分时号列表
        /// </summary>
        /// <returns></returns>
        public static string GetScheduleList()
        {
            // This is the widest query: an outpatient date range (start and end), a time interval,
            // department code, doctor code and specialty, all under retrieveargs with paging. The
            // end tag of timeinterval has whitespace before its bracket, which XML also permits.
            return @"<?xml version='1.0' encoding='utf-8'?>
                        <request>
                            <invoker>
                                <requestid>访问者id</requestid>
                                <password>调用者密码</password>
                            </invoker>
                            <pageactionin>
                                <currentpagenum>当前页码</currentpagenum>
                                <rowsperpage>每页行数</rowsperpage>
                                <pageaction>翻页动作</pageaction>
                                <topagenum>翻到哪一页</topagenum>
                            </pageactionin>
                            <retrieveargs>
                                <outpdate_start>门诊日期开始</outpdate_start>
                                <outpdate_end>门诊日期结束</outpdate_end>
                                <timeinterval>时间段</timeinterval >
                                <deptcode>科室代码</deptcode>
                                <doctorno>医生编码</doctorno>
                                <specialty>专长</specialty>
                            </retrieveargs>
                        </request>";
        }


        /// <summary>
        /// 获取日分时号源信息
        /// </summary>
        /// <returns></returns>
        public static string GetSchedulePartTime()
        {
            // Has the same shape as GetScheduleFlag, a single scheduleid, but here both the start
            // tag and the end tag carry a space before the bracket.
            return @"<?xml version='1.0' encoding='utf-8'?>
                <request>
                    <invoker>
                        <requestid>访问者id</requestid>
                        <password>调用者密码</password>
                    </invoker>
                    <requestdata>
                        <scheduleid >日排班ID</scheduleid >
                    </requestdata>
                </request>";
        }


        /// <summary>
        /// 新的预约挂号
        /// </summary>
        /// <returns></returns>
        public static string NewOrderAll()
        {
            // An order combines hospital ID, day schedule ID and time-slot ID (parttimeid) with
            // the patient's certificate type and number, name, sex, birth date, record number and
            // contact phone. The reservemobile and contactphone elements are separate. The
            // familyaddress element is empty and payregfee is fixed at 1.
            return @"<?xml version='1.0' encoding='utf-8'?>
                    <request>
                        <invoker>
                            <requestid>访问者id</requestid>
                            <password>调用者密码</password>
                        </invoker>
                        <requestdata>
                            <reservemobile>手机号码</reservemobile>
                            <hospitalid>医院ID</hospitalid>
                            <scheduleid>日排班id</scheduleid>
                            <parttimeid>分时ID</parttimeid>
                            <certtypeno>证件类型</certtypeno>
                            <patientidcard>证件号</patientidcard>
                            <patientname>病人姓名</patientname>
                            <patientsex>病人性别</patientsex>
                            <patientbirthday>出生日期</patientbirthday>
                            <medicalrecord>病例号</medicalrecord>
                            <contactphone>联系电话</contactphone>
                            <familyaddress></familyaddress>
                            <payregfee>1</payregfee>
                        </requestdata>
                    </request> ";
        }


        /// <summary>
        ///  预约挂号锁号信息判断
        /// </summary>
        /// <returns></returns>
        public static string CheckLock()
        {
            // Carries only the order ID whose lock state is checked.
            return @"<?xml version='1.0' encoding='utf-8'?>
                <request>
                    <invoker>
                        <requestid>访问者id</requestid>
                        <password>调用者密码</password>
                    </invoker>
                    <requestdata>
                        <orderid>订单号</orderid>
                    </requestdata>
                </request>";
        }

        /// <summary>
        /// 取消预约订单
        /// </summary>
        /// <returns></returns>
        public static string CancelOrder()
        {
            // Sends the order ID together with pinkey, which is labelled as the numeric order
            // number, plus a cancel reason and an operator. The cancelreason label text includes a
            // trailing space inside the element, which becomes part of its text.
            return @"<?xml version='1.0' encoding='utf-8'?>
                        <request>
                            <invoker>
                                <requestid>访问者id</requestid>
                                <password>调用者密码</password>
                            </invoker>
                            <requestdata>
                                <orderid>订单号</orderid>
                                <pinkey>数字订单号</pinkey>
                                <cancelreason>取消原因 </cancelreason>
                                <operator>操作人</operator>
                            </requestdata>
                        </request>";
        }

        /// <summary>
        /// 挂号退费
        /// </summary>
        /// <returns></returns>
        public static string RefundGh()
        {
            // Carries the order ID and audopertor, which is labelled as the reviewer.
            return @"<?xml version='1.0' encoding='utf-8'?>
                        <request>
                            <invoker>
                                <requestid>访问者id</requestid>
                                <password>调用者密码</password>
                            </invoker>
                            <requestdata>
                                <orderid>订单ID</orderid>
                                <audopertor>审核人</audopertor>
                            </requestdata>
                        </request>";
        }

        #region  访问接口 -  Service门诊账单接口

        /// <summary>
        /// 根据患者信息获取账单及明细。
        /// </summary>
        /// <returns></returns>
        public static string GetBillAndDetail() 
        {
            // Has the same patient block as EditPatientBase, with literal values, cardtype 2 and
            // an empty self-closed cardno. It drops idcode, idtype and familyaddress, keeping
            // name, sex, birth date and mobile.
            return @"<?xml version='1.0' encoding='UTF-8'?>
                  <request>
                      <invoker>
                          <requestid>访问者id</requestid>
                          <password>调用者密码</password>
                      </invoker>
                      <requestdata>
                          <cardtype>2</cardtype>
                          <cardno/>
                          <patientid>3469695b-27a2-4171-9e58-aa9d7ad70754</patientid>
                               <name>张三</name>
                               <sex>1</sex>
                               <dob>1991-03-28</dob>
                               <mobile>13800000000</mobile>
                           </requestdata>
                       </request>";
        }

        /// <summary>
        /// 门诊账单结算
        /// </summary>
        /// <returns></returns>
        public static string BillAccountMz()
        {
            // A list in this XML is built by repeating elements: prescriptions holds one
            // prescriptionrow per prescription, each with its own prescriptionno. Settling three
            // prescriptions would therefore need three rows instead of the two shown. The
            // settlement also sends patient ID, visit ID, the total amount, and paytype, whose
            // label lists two numeric payment codes.
            return @"<?xml version='1.0' encoding='UTF-8'?>
                  <request>
                      <invoker>
                          <requestid>访问者id</requestid>
                          <password>调用者密码</password>
                      </invoker>
                      <requestdata>
                          <patientid>患者ID</patientid>
                          <visited>就诊ID</visited>
                          <prescriptions>
                              <prescriptionrow>
                                  <prescriptionno>处方号</prescriptionno>
                              </prescriptionrow>
                              <prescriptionrow>
                                  <prescriptionno>处方号</prescriptionno>
                              </prescriptionrow>
                          </prescriptions>
                          <totalamount>总金额</totalamount>
                          <paytype>付款方式1微信2支付宝</paytype>
                      </requestdata>
                  </request>";
        }


        #endregion


    }
}
