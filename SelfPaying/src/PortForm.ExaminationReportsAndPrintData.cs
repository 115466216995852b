/*
 * Exposes five ASMX web methods on the partial PortForm service; each takes a request XML string
 * and returns a reply XML string. Every method builds an empty reply document, loads the request
 * into a second ToXML instance and reads fields by path, and runs Oracle SQL through
 * ToOracle.ExecuteSqlToDT. It then fills the reply from a success, failure or exception branch and
 * serialises it with GetXmlString. The two examination methods and both print-record methods
 * choose their branch only by whether a sysdate query against dual returns a row. QueryDrugList is
 * the one method whose reply carries database values, from a paged price_list search. Each call
 * builds its own ToXML documents, and no method reads another's results, so calls need no order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Xml;
using System.IO.Compression;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        #region 一、HIS 系统服务调用中间件

        #region 【1】患者未打印检查报告发送（7001）
        /// <summary>   
        /// 查询患者未打印检查报告的详细信息（his 提取数据）    
        /// </summary>    
        [WebMethod(Description = "查询患者未打印检查报告的详细信息（his 提取数据）")]
        public string QueryExaminationDetail(string strXML)
        {
            // The reply document is created before the try so the catch block can still write an
            // error reply into it. A throw from these two lines is outside the try and does not
            // become a -1 reply.
            ToXML x = new ToXML();
            x.CreatXml();
            try
            {
                ToXML xmlRequest = new ToXML();
                // Loading the request inside the try means malformed request XML throws here and
                // yields the -1 reply built in the catch block.
                xmlRequest.CreatXml(strXML);
                string TransCode = xmlRequest.GetFirstValue("request/TransCode");
                string ReportID = xmlRequest.GetFirstValue("request/ReportID");
                string ReportNum = xmlRequest.GetFirstValue("request/ReportNum");
                string UserID = xmlRequest.GetFirstValue("request/UserID");


                string SQL = "select  sysdate as systemdate from dual";

                // Oracle's dual table yields one row, so the branch below turns on whether the
                // query runs and ExecuteSqlToDT returns a non-empty table.
                DataTable dtCheckTimeStan = ToOracle.ExecuteSqlToDT(SQL);
                ///0:成功    -1:没有
                if (dtCheckTimeStan != null && dtCheckTimeStan.Rows.Count > 0)
                {
                    // Success reply: ResultCode 0 with a fixed message, then each report field
                    // written as an empty element. Callers receive the full set of field names in
                    // the same order the failure and catch branches use.
                    XmlElement Element = x.CreateNode("ResultCode", "0");
                    x.SetNodeValue("response", Element);
                    XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "成功查询患者未打印检查报告的详细信息（his 提取数据）!");
                    x.SetNodeValue("response", ErrorMsge);
                    XmlElement ReportIde = x.CreateNode("ReportID", "");
                    x.SetNodeValue("response", ReportIde);
                    XmlElement ReportTimee = x.CreateNode("ReportTime", "");
                    x.SetNodeValue("response", ReportTimee);
                    XmlElement ReportClass = x.CreateNode("ReportClass", "");
                    x.SetNodeValue("response", ReportClass);
                    XmlElement IsPrintede = x.CreateNode("IsPrinted", "");
                    x.SetNodeValue("response", IsPrintede);
                    XmlElement ReportNume = x.CreateNode("ReportNum", "");
                    x.SetNodeValue("response", ReportNume);
                    XmlElement BillDepte = x.CreateNode("BillDept", "");
                    x.SetNodeValue("response", BillDepte);
                    XmlElement BillDoctore = x.CreateNode("BillDoctor", "");
                    x.SetNodeValue("response", BillDoctore);
                    XmlElement TestDate = x.CreateNode("TestDate", "");
                    x.SetNodeValue("response", TestDate);
                    XmlElement ReportDocter = x.CreateNode("ReportDoctor", "");
                    x.SetNodeValue("response", ReportDocter);
                    XmlElement Diagnosee = x.CreateNode("Diagnose", "");
                    x.SetNodeValue("response", Diagnosee);
                    XmlElement ItemNamee = x.CreateNode("ItemName", "");
                    x.SetNodeValue("response", ItemNamee);
                    XmlElement Waye = x.CreateNode("Way", "");
                    x.SetNodeValue("response", Waye);
                    // List1 and List2 are filled in the loop and handed to SetNodeValue only after
                    // it, so every Item is inside its list before the list joins the reply.
                    XmlElement List1 = x.CreateNode("List1");
                    XmlElement List2 = x.CreateNode("List2");
                    // One pass per row of the sysdate table, adding three empty Items to each
                    // list. With the single row dual yields, List1 and List2 end with three Items
                    // each, the same count the failure and catch branches write out by hand.
                    for (int i = 0; i < dtCheckTimeStan.Rows.Count; i++)
                    {
                        XmlElement ItemTime = x.CreateNode("Item");
                        XmlElement Contenttimes = x.CreateNode("Content", "");
                        ItemTime.AppendChild(Contenttimes);
                        List1.AppendChild(ItemTime);

                        XmlElement Item = x.CreateNode("Item");
                        XmlElement ContentExplain = x.CreateNode("Content", "");
                        Item.AppendChild(ContentExplain);
                        List1.AppendChild(Item);

                        XmlElement ItemTime12 = x.CreateNode("Item");
                        XmlElement Contenttimes12 = x.CreateNode("Content", "");
                        ItemTime12.AppendChild(Contenttimes12);
                        List1.AppendChild(ItemTime12);

                        XmlElement ItemTimese = x.CreateNode("Item");
                        XmlElement Contenttimese = x.CreateNode("Content", "");
                        ItemTimese.AppendChild(Contenttimese);
                        List2.AppendChild(ItemTimese);

                        XmlElement Itemes = x.CreateNode("Item");
                        XmlElement ContentExplaines = x.CreateNode("Content", "");
                        Itemes.AppendChild(ContentExplaines);
                        List2.AppendChild(Itemes);

                        XmlElement ItemTimes = x.CreateNode("Item");
                        XmlElement Contenttimes11 = x.CreateNode("Content", "");
                        ItemTimes.AppendChild(Contenttimes11);
                        List2.AppendChild(ItemTimes);
                    }
                    x.SetNodeValue("response", List1);
                    x.SetNodeValue("response", List2);
                }
                ///-1:失败
                else
                {
                    // Failure reply when the query returns null or no rows. It has the same
                    // element names and order as the success branch, with ResultCode -1, so
                    // callers can parse both replies the same way.
                    XmlElement Element = x.CreateNode("ResultCode", "-1");
                    x.SetNodeValue("response", Element);
                    XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "查询患者未打印检查报告的详细信息（his 提取数据）失败!");
                    x.SetNodeValue("response", ErrorMsge);
                    XmlElement ReportIde = x.CreateNode("ReportID", "");
                    x.SetNodeValue("response", ReportIde);
                    XmlElement ReportTimee = x.CreateNode("ReportTime", "");
                    x.SetNodeValue("response", ReportTimee);
                    XmlElement ReportClass = x.CreateNode("ReportClass", "");
                    x.SetNodeValue("response", ReportClass);
                    XmlElement IsPrintede = x.CreateNode("IsPrinted", "");
                    x.SetNodeValue("response", IsPrintede);
                    XmlElement ReportNume = x.CreateNode("ReportNum", "");
                    x.SetNodeValue("response", ReportNume);
                    XmlElement BillDepte = x.CreateNode("BillDept", "");
                    x.SetNodeValue("response", BillDepte);
                    XmlElement BillDoctore = x.CreateNode("BillDoctor", "");
                    x.SetNodeValue("response", BillDoctore);
                    XmlElement TestDate = x.CreateNode("TestDate", "");
                    x.SetNodeValue("response", TestDate);
                    XmlElement ReportDocter = x.CreateNode("ReportDoctor", "");
                    x.SetNodeValue("response", ReportDocter);
                    XmlElement Diagnosee = x.CreateNode("Diagnose", "");
                    x.SetNodeValue("response", Diagnosee);
                    XmlElement ItemNamee = x.CreateNode("ItemName", "");
                    x.SetNodeValue("response", ItemNamee);
                    XmlElement Waye = x.CreateNode("Way", "");
                    x.SetNodeValue("response", Waye);

                    // With no rows to loop over, the lists here get a fixed three Items each.
                    XmlElement List1 = x.CreateNode("List1");
                    XmlElement List2 = x.CreateNode("List2");
                    XmlElement ItemTime = x.CreateNode("Item");
                    XmlElement Contenttimes = x.CreateNode("Content", "");
                    ItemTime.AppendChild(Contenttimes);
                    List1.AppendChild(ItemTime);

                    XmlElement Item = x.CreateNode("Item");
                    XmlElement ContentExplain = x.CreateNode("Content", "");
                    Item.AppendChild(ContentExplain);
                    List1.AppendChild(Item);

                    XmlElement ItemTime12 = x.CreateNode("Item");
                    XmlElement Contenttimes12 = x.CreateNode("Content", "");
                    ItemTime12.AppendChild(Contenttimes12);
                    List1.AppendChild(ItemTime12);

                    XmlElement ItemTimese = x.CreateNode("Item");
                    XmlElement Contenttimese = x.CreateNode("Content", "");
                    ItemTimese.AppendChild(Contenttimese);
                    List2.AppendChild(ItemTimese);

                    XmlElement Itemes = x.CreateNode("Item");
                    XmlElement ContentExplaines = x.CreateNode("Content", "");
                    Itemes.AppendChild(ContentExplaines);
                    List2.AppendChild(Itemes);

                    XmlElement ItemTimes = x.CreateNode("Item");
                    XmlElement Contenttimes11 = x.CreateNode("Content", "");
                    ItemTimes.AppendChild(Contenttimes11);
                    List2.AppendChild(ItemTimes);
                    x.SetNodeValue("response", List1);
                    x.SetNodeValue("response", List2);


                }
            }
            catch (Exception e)
            {
                // Any exception from request parsing or the query lands here. ErrorMsg carries
                // e.ToString(), which includes the exception type, message and stack trace, and
                // the rest of the reply keeps the shape of the other two branches.
                XmlElement Element = x.CreateNode("ResultCode", "-1");
                x.SetNodeValue("response", Element);
                XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "系统错误：" + e.ToString());
                x.SetNodeValue("response", ErrorMsge);
                XmlElement ReportIde = x.CreateNode("ReportID", "");
                x.SetNodeValue("response", ReportIde);
                XmlElement ReportTimee = x.CreateNode("ReportTime", "");
                x.SetNodeValue("response", ReportTimee);
                XmlElement ReportClass = x.CreateNode("ReportClass", "");
                x.SetNodeValue("response", ReportClass);
                XmlElement IsPrintede = x.CreateNode("IsPrinted", "");
                x.SetNodeValue("response", IsPrintede);
                XmlElement ReportNume = x.CreateNode("ReportNum", "");
                x.SetNodeValue("response", ReportNume);
                XmlElement BillDepte = x.CreateNode("BillDept", "");
                x.SetNodeValue("response", BillDepte);
                XmlElement BillDoctore = x.CreateNode("BillDoctor", "");
                x.SetNodeValue("response", BillDoctore);
                XmlElement TestDate = x.CreateNode("TestDate", "");
                x.SetNodeValue("response", TestDate);
                XmlElement ReportDocter = x.CreateNode("ReportDoctor", "");
                x.SetNodeValue("response", ReportDocter);
                XmlElement Diagnosee = x.CreateNode("Diagnose", "");
                x.SetNodeValue("response", Diagnosee);
                XmlElement ItemNamee = x.CreateNode("ItemName", "");
                x.SetNodeValue("response", ItemNamee);
                XmlElement Waye = x.CreateNode("Way", "");
                x.SetNodeValue("response", Waye);

                // Same fixed three-Item List1 and List2 as the failure branch, so the exception
                // reply has the same structure as that branch.
                XmlElement List1 = x.CreateNode("List1");
                XmlElement List2 = x.CreateNode("List2");
                XmlElement ItemTime = x.CreateNode("Item");
                XmlElement Contenttimes = x.CreateNode("Content", "");
                ItemTime.AppendChild(Contenttimes);
                List1.AppendChild(ItemTime);

                XmlElement Item = x.CreateNode("Item");
                XmlElement ContentExplain = x.CreateNode("Content", "");
                Item.AppendChild(ContentExplain);
                List1.AppendChild(Item);

                XmlElement ItemTime12 = x.CreateNode("Item");
                XmlElement Contenttimes12 = x.CreateNode("Content", "");
                ItemTime12.AppendChild(Contenttimes12);
                List1.AppendChild(ItemTime12);

                XmlElement ItemTimese = x.CreateNode("Item");
                XmlElement Contenttimese = x.CreateNode("Content", "");
                ItemTimese.AppendChild(Contenttimese);
                List2.AppendChild(ItemTimese);

                XmlElement Itemes = x.CreateNode("Item");
                XmlElement ContentExplaines = x.CreateNode("Content", "");
                Itemes.AppendChild(ContentExplaines);
                List2.AppendChild(Itemes);

                XmlElement ItemTimes = x.CreateNode("Item");
                XmlElement Contenttimes11 = x.CreateNode("Content", "");
                ItemTimes.AppendChild(Contenttimes11);
                List2.AppendChild(ItemTimes);

                x.SetNodeValue("response", List1);
                x.SetNodeValue("response", List2);
            }
            // The reply is serialised once here, whichever branch ran, because no path returns
            // early.
            return x.GetXmlString();
        }
        #endregion
        #region 【2】更新检查报告打印状态（7002）
        /// <summary>   
        /// 更新检查报告打印状态（his 提取数据）    
        /// </summary>    
        [WebMethod(Description = "更新检查报告打印状态（his 提取数据）")]
        public string UpdateExaminationPrintStatus(string strXML)
        {
            // As in QueryExaminationDetail, the reply is created outside the try so exceptions
            // after this point still produce a well-formed reply.
            ToXML x = new ToXML();
            x.CreatXml();
            try
            {
                ToXML xmlRequest = new ToXML();
                // A request that is not well-formed XML throws here and takes the catch branch.
                xmlRequest.CreatXml(strXML);
                string TransCode = xmlRequest.GetFirstValue("request/TransCode");
                string ReportID = xmlRequest.GetFirstValue("request/ReportID");
                string UserID = xmlRequest.GetFirstValue("request/UserID");
                string SQL = "select  sysdate as systemdate from dual";

                // Success or failure depends only on this sysdate query returning at least one
                // row.
                DataTable dtCheckTimeStan = ToOracle.ExecuteSqlToDT(SQL);
                ///0:成功    -1:没有
                if (dtCheckTimeStan != null && dtCheckTimeStan.Rows.Count > 0)
                {
                    // This reply holds only ResultCode and ErrorMsg and carries none of the report
                    // fields the examination query writes.
                    XmlElement Element = x.CreateNode("ResultCode", "0");
                    x.SetNodeValue("response", Element);
                    XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "成功更新检查报告打印状态（his 提取数据）!");
                    x.SetNodeValue("response", ErrorMsge);
                }
                ///-1:失败
                else
                {
                    XmlElement Element = x.CreateNode("ResultCode", "-1");
                    x.SetNodeValue("response", Element);
                    XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "更新检查报告打印状态（his 提取数据）失败!");
                    x.SetNodeValue("response", ErrorMsge);

                }
            }
            catch (Exception e)
            {
                // The exception reply uses the same two elements, with ResultCode -1 and the full
                // exception text.
                XmlElement Element = x.CreateNode("ResultCode", "-1");
                x.SetNodeValue("response", Element);
                XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "系统错误：" + e.ToString());
                x.SetNodeValue("response", ErrorMsge);
            }
            return x.GetXmlString();
        }

        #endregion
        #region 【3】记录上传（6001）6004
        /// <summary>   
        /// 记录上传（第三方系统上传数据）    
        /// </summary>    
        [WebMethod(Description = "记录上传（第三方系统上传数据）")]
        public string UploadPrintData(string strXML)
        {

            // The reply document lives outside the try so the catch can still fill it.
            ToXML x = new ToXML();
            x.CreatXml();
            try
            {
                ToXML xmlRequest = new ToXML();
                xmlRequest.CreatXml(strXML);
                string TransCode = xmlRequest.GetFirstValue("request/TransCode");
                string RecordDate = xmlRequest.GetFirstValue("request/RecordDate");
                // The loop below iterates xmlRequest.objNodes after this GetNodes call on
                // request/List, so the call has to stay ahead of the loop.
                xmlRequest.GetNodes("request/List");
                // If request/List matches no nodes, the loop body never runs and the reply depends
                // only on the query further down.
                foreach (XmlNode node in xmlRequest.objNodes)
                {
                    // XmlAttributeCollection's indexer returns null for an absent attribute. A
                    // List node lacking any of these thirteen attributes therefore throws
                    // NullReferenceException on .Value, and the whole call takes the catch branch.
                    // The names must match exactly, including TermianlCode as spelled.
                    string TransNO = node.Attributes["TransNO"].Value.ToString();
                    string PatientID = node.Attributes["PatientID"].Value.ToString();
                    string PatientName = node.Attributes["PatientName"].Value.ToString();
                    string CardNO = node.Attributes["CardNO"].Value.ToString();
                    string CardTypeID = node.Attributes["CardTypeID"].Value.ToString();
                    string PaperType = node.Attributes["PaperType"].Value.ToString();
                    string BussType = node.Attributes["BussType"].Value.ToString();
                    string Supplier = node.Attributes["Supplier"].Value.ToString();
                    string OperCode = node.Attributes["OperCode"].Value.ToString();
                    string TransDate = node.Attributes["TransDate"].Value.ToString();
                    string PrintType = node.Attributes["PrintType"].Value.ToString();
                    string TermianlCode = node.Attributes["TermianlCode"].Value.ToString();
                    string OperType = node.Attributes["OperType"].Value.ToString();



                }



                string SQL = "select  sysdate as systemdate from dual";

                // The reply below is chosen only by this query, whatever number of List nodes the
                // loop read.
                DataTable dtCheckTimeStan = ToOracle.ExecuteSqlToDT(SQL);
                if (dtCheckTimeStan != null && dtCheckTimeStan.Rows.Count > 0)
                {
                    // Success reply: TransCode 6007, with ResultCode and ErrorMsg present but
                    // empty.
                    XmlElement TransCodee = x.CreateNode("TransCode", "6007");
                    x.SetNodeValue("response", TransCodee);
                    XmlElement ResultCode = x.CreateNode("ResultCode", "");
                    x.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "");
                    x.SetNodeValue("response", ErrorMsge);
                }
                else
                {
                    // Null or empty query result: TransCode -1, an empty ResultCode, and the
                    // message text shown in ErrorMsg.
                    XmlElement TransCodee = x.CreateNode("TransCode", "-1");
                    x.SetNodeValue("response", TransCodee);
                    XmlElement ResultCode = x.CreateNode("ResultCode", "");
                    x.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "记录上传（第三方系统上传数据）成功！");
                    x.SetNodeValue("response", ErrorMsge);

                }


            }
            catch (Exception e)
            {
                // On exception, TransCode is -1 and the exception text is written into the
                // ResultCode element while ErrorMsg stays empty. A caller reading this method's
                // error replies finds the detail in ResultCode.
                XmlElement TransCodee = x.CreateNode("TransCode", "-1");
                x.SetNodeValue("response", TransCodee);
                XmlElement ResultCode = x.CreateNode("ResultCode", "系统错误：" + e.ToString());
                x.SetNodeValue("response", ResultCode);
                XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "");
                x.SetNodeValue("response", ErrorMsge);
            }
            return x.GetXmlString();
        }
        #endregion
        #region 【4】记录状态(6003)更新接口
        /// <summary>   
        /// 记录状态更新    
        /// </summary>    
        [WebMethod(Description = "记录状态更新")]
        public string UpdatePrintData(string strXML)
        {
            // The reply is created outside the try so the catch below can write into it.
            ToXML x = new ToXML();
            x.CreatXml();
            try
            {
                ToXML xmlRequest = new ToXML();
                // Request fields are read from paths under the lower-case request element.
                xmlRequest.CreatXml(strXML);
                string TransCode = xmlRequest.GetFirstValue("request/TransCode");

                string TransNO = xmlRequest.GetFirstValue("request/TransNO");
                string TransDate = xmlRequest.GetFirstValue("request/TransDate");
                string PaperType = xmlRequest.GetFirstValue("request/PaperType");
                string PrintType = xmlRequest.GetFirstValue("request/PrintType");
                string OperType = xmlRequest.GetFirstValue("request/OperType");
                string OperCode = xmlRequest.GetFirstValue("request/OperCode");
                string BussType = xmlRequest.GetFirstValue("request/BussType");
                string FileUrl = xmlRequest.GetFirstValue("request/FileUrl");
                string UserID = xmlRequest.GetFirstValue("request/UserID");

                string SQL = "select  sysdate as systemdate from dual";

                // The reply is chosen only by whether this sysdate query yields a row.
                DataTable dtCheckTimeStan = ToOracle.ExecuteSqlToDT(SQL);
                ///0:成功    -1:没有
                if (dtCheckTimeStan != null && dtCheckTimeStan.Rows.Count > 0)
                {
                    // TransCode is 6008 on success, failure and exception alike; only ResultCode,
                    // 0 or -1, and ErrorMsg tell the outcomes apart.
                    XmlElement TransCodee = x.CreateNode("TransCode", "6008");
                    x.SetNodeValue("response", TransCodee);
                    XmlElement ResultCode = x.CreateNode("ResultCode", "0");
                    x.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "记录状态更新成功！");
                    x.SetNodeValue("response", ErrorMsge);
                }
                ///-1:失败
                else
                {
                    // Failure when the query returns null or no rows: ResultCode -1 with a fixed
                    // message.
                    XmlElement TransCodee = x.CreateNode("TransCode", "6008");
                    x.SetNodeValue("response", TransCodee);
                    XmlElement ResultCode = x.CreateNode("ResultCode", "-1");
                    x.SetNodeValue("response", ResultCode);
                    XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "记录状态更新失败！");
                    x.SetNodeValue("response", ErrorMsge);

                }


            }
            catch (Exception e)
            {
                // Exception reply: ResultCode -1 with the full exception text in ErrorMsg.
                XmlElement TransCodee = x.CreateNode("TransCode", "6008");
                x.SetNodeValue("response", TransCodee);
                XmlElement ResultCode = x.CreateNode("ResultCode", "-1");
                x.SetNodeValue("response", ResultCode);
                XmlElement ErrorMsge = x.CreateNode("ErrorMsg", "系统错误：" + e.ToString());
                x.SetNodeValue("response", ErrorMsge);
            }
            return x.GetXmlString();
        }
        #endregion
        #region 【5】查询医院收费项目信息（6004）
        /// <summary>   
        /// 查询医院收费项目信息    
        /// </summary>    
        [WebMethod(Description = "查询医院收费项目信息")]
        public string QueryDrugList(string strXML)
        {
            // The reply is built outside the try so every branch, including the catch, writes into
            // the same document.
            ToXML x = new ToXML();
            x.CreatXml();
            try
            {
                ToXML xmlRequest = new ToXML();
                xmlRequest.CreatXml(strXML);
                // This method reads its fields under Request with a capital R, while the other
                // methods here use request. XML paths are case-sensitive, so requests to this
                // method need the capitalised root element.
                string TransCode = xmlRequest.GetFirstValue("Request/TransCode");
                string PYCode = xmlRequest.GetFirstValue("Request/PYCode");
                string Type = xmlRequest.GetFirstValue("Request/Type");
                string Start = xmlRequest.GetFirstValue("Request/Start");
                string End = xmlRequest.GetFirstValue("Request/End");
                string UserID = xmlRequest.GetFirstValue("Request/UserID");

                // Doubling single quotes keeps a quote typed in PYCode inside the SQL string
                // literal of the LIKE pattern. The null coalesce turns a missing code into the
                // pattern '%%', which matches every non-null INPUT_CODE.
                PYCode = (PYCode ?? "").Replace("'", "''");
                // End is the page length and both bounds are inclusive, so Start=1 and End=10
                // select rows numbered 1 through 10. A non-numeric or missing Start or
                // End makes int.Parse throw, which the catch block turns into a -1 reply.
                string endRow = (int.Parse(Start) + int.Parse(End) - 1).ToString();

                // Rownum is assigned in the subquery and filtered outside it because Oracle
                // numbers rows as they are returned. A condition such as rownum>=11 at the same
                // level would never let row 1 pass, so it would return nothing.
                string pageSql;
                // Type "1" selects ITEM_CLASS A or B, and any other value, including an empty one,
                // selects every other class. Rows with a null ITEM_CLASS match neither filter,
                // since comparisons with null are never true. A null Type throws on Equals and
                // ends in the catch reply.
                if (Type.Equals("1"))
                {
                    pageSql = "select  * from (   SELECT   price_list.*,rownum RN FROM  price_list  WHERE  (ITEM_CLASS='A' or  ITEM_CLASS='B') AND INPUT_CODE LIKE '%" + PYCode + "%' AND STOP_DATE IS NULL)  where rn>=" + Start + " and rn<=" + endRow + "";
                }
                else
                {
                    pageSql = "select  * from (   SELECT   price_list.*,rownum RN FROM  price_list  WHERE  (ITEM_CLASS<>'A' AND  ITEM_CLASS<>'B') AND INPUT_CODE LIKE '%" + PYCode + "%' AND STOP_DATE IS NULL)  where rn>=" + Start + " and rn<=" + endRow + "";
                }
                // dtPage holds at most End rows. With End 0, endRow is Start-1, no row satisfies
                // both bounds, and the reply takes the failure branch below.
                DataTable dtPage = ToOracle.ExecuteSqlToDT(pageSql);
                string countSql;
                // The count query branches on Type as the page query above does.
                if (Type.Equals("1"))
                {
                    countSql = "  SELECT   price_list.*,rownum RN FROM  price_list  WHERE  (ITEM_CLASS='A' or  ITEM_CLASS='B') AND INPUT_CODE LIKE '%" + PYCode + "%' AND STOP_DATE IS NULL";
                }
                else
                {
                    countSql = "SELECT   price_list.*,rownum RN FROM  price_list  WHERE  (ITEM_CLASS<>'A' AND  ITEM_CLASS<>'B') AND INPUT_CODE LIKE '%" + PYCode + "%' AND STOP_DATE IS NULL";
                }
                // The count query keeps the page query's filters but has no rn bounds, so Count
                // below is the total number of matches across all pages.
                DataTable dtAll = ToOracle.ExecuteSqlToDT(countSql);




                ///0:成功    -1:没有
                if (dtPage != null && dtPage.Rows.Count > 0)
                {
                    // The success reply uses TransCode 7001, while the failure and exception
                    // replies below use 6008.
                    XmlElement TransCodes = x.CreateNode("TransCode", "7001");
                    x.SetNodeValue("response", TransCodes);
                    XmlElement ResultCodes = x.CreateNode("ResultCode", "0");
                    x.SetNodeValue("response", ResultCodes);
                    XmlElement ErrorMsges = x.CreateNode("ErrorMsg", "成功查询医院收费项目信息！");
                    x.SetNodeValue("response", ErrorMsges);
                    // dtAll is read without a null check. A null result from the count query throws
                    // here and falls into the catch block.
                    XmlElement Counts = x.CreateNode("Count", dtAll.Rows.Count.ToString());
                    x.SetNodeValue("response", Counts);
                    // ReturnQty is the size of this page and Count the total. For 25 matches with
                    // Start 21 and End 10, endRow is 30, Count is 25 and ReturnQty is 5 (rows 21
                    // to 25).
                    XmlElement ReturnQty = x.CreateNode("ReturnQty", dtPage.Rows.Count.ToString());
                    x.SetNodeValue("response", ReturnQty);
                    XmlElement ListElement = x.CreateNode("List");
                    // One Item per page row, in the order the page query returned them. DataRow's
                    // string indexer throws if a named column such as ITEM_CODE is absent from the
                    // result, which sends the call to the catch.
                    for (int i = 0; i < dtPage.Rows.Count; i++)
                    {
                        XmlElement Item2 = x.CreateNode("Item");
                        XmlElement Code = x.CreateNode("Code", dtPage.Rows[i]["ITEM_CODE"].ToString());
                        Item2.AppendChild(Code);

                        XmlElement Name = x.CreateNode("Name", dtPage.Rows[i]["ITEM_NAME"].ToString());
                        Item2.AppendChild(Name);

                        XmlElement NameInitials = x.CreateNode("NameInitials", dtPage.Rows[i]["INPUT_CODE"].ToString());
                        Item2.AppendChild(NameInitials);

                        // Factory and Specification are both filled from ITEM_SPEC, and DrugType
                        // below is the fixed text 无 for every item.
                        XmlElement Factory = x.CreateNode("Factory", dtPage.Rows[i]["ITEM_SPEC"].ToString());
                        Item2.AppendChild(Factory);

                        XmlElement DrugType = x.CreateNode("DrugType", "无");
                        Item2.AppendChild(DrugType);

                        XmlElement Unit = x.CreateNode("Unit", dtPage.Rows[i]["UNITS"].ToString());
                        Item2.AppendChild(Unit);

                        XmlElement Specification = x.CreateNode("Specification", dtPage.Rows[i]["ITEM_SPEC"].ToString());
                        Item2.AppendChild(Specification);

                        // DBNull.ToString() yields an empty string, so a null PRICE or other null
                        // column becomes an empty element. Numeric values are formatted under the
                        // server's current culture.
                        XmlElement Price = x.CreateNode("Price", dtPage.Rows[i]["PRICE"].ToString());
                        Item2.AppendChild(Price);

                        ListElement.AppendChild(Item2);
                    }
                    x.SetNodeValue("response", ListElement);
                }
                ///-1:失败
                else
                {

                    // An empty or null page takes this branch, whether there are no matches or
                    // Start lies past the last match. It writes ResultCode -1, empty Count and
                    // ReturnQty, and one Item with every field empty, so the reply keeps the
                    // success case's shape.
                    XmlElement TransCodes = x.CreateNode("TransCode", "6008");
                    x.SetNodeValue("response", TransCodes);
                    XmlElement ResultCodes = x.CreateNode("ResultCode", "-1");
                    x.SetNodeValue("response", ResultCodes);
                    XmlElement ErrorMsges = x.CreateNode("ErrorMsg", "查询医院收费项目信息失败！");
                    x.SetNodeValue("response", ErrorMsges);

                    XmlElement Counts = x.CreateNode("Count", "");
                    x.SetNodeValue("response", Counts);
                    XmlElement ReturnQty = x.CreateNode("ReturnQty", "");
                    x.SetNodeValue("response", ReturnQty);
                    XmlElement ListElement = x.CreateNode("List");
                    XmlElement Item2 = x.CreateNode("Item");
                    XmlElement Code = x.CreateNode("Code", "");
                    Item2.AppendChild(Code);
                    XmlElement Name = x.CreateNode("Name", "");
                    Item2.AppendChild(Name);
                    XmlElement NameInitials = x.CreateNode("NameInitials", "");
                    Item2.AppendChild(NameInitials);
                    XmlElement Factory = x.CreateNode("Factory", "");
                    Item2.AppendChild(Factory);
                    XmlElement DrugType = x.CreateNode("DrugType", "");
                    Item2.AppendChild(DrugType);
                    XmlElement Unit = x.CreateNode("Unit", "");
                    Item2.AppendChild(Unit);
                    XmlElement Specification = x.CreateNode("Specification", "");
                    Item2.AppendChild(Specification);
                    XmlElement Price = x.CreateNode("Price", "");
                    Item2.AppendChild(Price);
                    ListElement.AppendChild(Item2);
                    x.SetNodeValue("response", ListElement);
                }


            }
            catch (Exception e)
            {
                // The exception reply mirrors the failure branch's shape, with the full exception
                // text in ErrorMsg. A Start or End that int.Parse rejects, a null Type, and a null
                // count result all end here.
                XmlElement TransCodes = x.CreateNode("TransCode", "6008");
                x.SetNodeValue("response", TransCodes);
                XmlElement ResultCodes = x.CreateNode("ResultCode", "-1");
                x.SetNodeValue("response", ResultCodes);
                XmlElement ErrorMsges = x.CreateNode("ErrorMsg", "系统错误：" + e.ToString());
                x.SetNodeValue("response", ErrorMsges);

                XmlElement Counts = x.CreateNode("Count", "");
                x.SetNodeValue("response", Counts);
                XmlElement ReturnQty = x.CreateNode("ReturnQty", "");
                x.SetNodeValue("response", ReturnQty);
                XmlElement ListElement = x.CreateNode("List");
                XmlElement Item2 = x.CreateNode("Item");
                XmlElement Code = x.CreateNode("Code", "");
                Item2.AppendChild(Code);
                XmlElement Name = x.CreateNode("Name", "");
                Item2.AppendChild(Name);
                XmlElement NameInitials = x.CreateNode("NameInitials", "");
                Item2.AppendChild(NameInitials);
                XmlElement Factory = x.CreateNode("Factory", "");
                Item2.AppendChild(Factory);
                XmlElement DrugType = x.CreateNode("DrugType", "");
                Item2.AppendChild(DrugType);
                XmlElement Unit = x.CreateNode("Unit", "");
                Item2.AppendChild(Unit);
                XmlElement Specification = x.CreateNode("Specification", "");
                Item2.AppendChild(Specification);
                XmlElement Price = x.CreateNode("Price", "");
                Item2.AppendChild(Price);
                ListElement.AppendChild(Item2);
                x.SetNodeValue("response", ListElement);
            }
            // This is the single serialisation point for all three branches.
            return x.GetXmlString();
        }
        #endregion

        #endregion

    }
}
