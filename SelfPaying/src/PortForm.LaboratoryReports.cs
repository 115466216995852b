/*
 * Three SOAP web methods each take an XML request string, read its request fields, run a query for
 * the Oracle server's current date and return an XML response string. A non-null result with at
 * least one row sets ResultCode to 0; an empty or null result sets -1. Any exception sets -1, with
 * the exception text in ErrorMsg. The detail and list methods also add report fields and a List of
 * Item elements, all with empty values, and they build the same structure on every outcome. The
 * methods share no state: each call creates its own ToXML objects for the request and the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;
using System.Data;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {
        #region 患者自助打印模块
        /// <summary>
        /// 查询患者未打印检验报告的详细信息（his 提取数据）
        /// </summary>
        /// <param name="strXML">
        ///<![CDATA[
        /// <root>
        ///     <request>
        ///          <TransCode></TransCode>    
        ///          <ReportID></ReportID>    
        ///          <ReportClass></ReportClass>    
        ///          <UserID></UserID>    
        ///      </request>
        /// </root>
        /// ]]>
        /// </param>
        /// <returns>XML</returns>
        [WebMethod(Description = "查询患者未打印检验报告的详细信息（his 提取数据）")]
        public string QueryLaboratoryDetail(string strXML)
        {
            // The response document is created before the try block so that both the catch block
            // and the final return can use it. The no-argument CreatXml call prepares an empty
            // document, and every later node is added to it under the "response" path.
            ToXML xmlResult = new ToXML();
            xmlResult.CreatXml();
            try
            {
                // A second ToXML instance holds the caller's request, separate from the response.
                // If loading the request or any later step throws, control jumps to the catch
                // block, which still returns a response with ResultCode -1.
                ToXML myxml = new ToXML();
                myxml.CreatXml(strXML);
                // The paths are relative to the document root and match the request layout in the
                // summary. Each GetFirstValue call returns one value per path.
                string TransCode = myxml.GetFirstValue("request/TransCode");
                string ReportID = myxml.GetFirstValue("request/ReportID");
                string ReportClass = myxml.GetFirstValue("request/ReportClass");
                string UserID = myxml.GetFirstValue("request/UserID");

                // The query asks the database for its current date from dual, Oracle's single-row
                // table. The only thing that decides between the success branch and the failure
                // branch is whether a row comes back. The date value itself is never read.
                string sql = "select  sysdate as systemdate from dual";
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sql);
                // A null table or zero rows goes to the else branch. A database error that throws
                // instead of returning goes to the catch block.
                if (dtTime != null && dtTime.Rows.Count > 0)//执行sql成功
                {
                    // On success ResultCode is "0" and ErrorMsg carries a success message, so
                    // callers must check ResultCode rather than whether ErrorMsg is empty. The two
                    // status nodes come first, then the report fields, then the List.
                    XmlElement xe = xmlResult.CreateNode("ResultCode", "0"); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ErrorMsg", "查询患者未打印检验报告的详细信息（his 提取数据）成功!"); xmlResult.SetNodeValue("response", xe);

                    // Every report field is written with an empty string. The else branch and the
                    // catch block repeat the same field names in the same order. Any field added,
                    // renamed or reordered here must be changed in both of those places too, or
                    // the response shape will differ by outcome.
                    xe = xmlResult.CreateNode("ReportID", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ReportType", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SampleNO", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("TestDate", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ReportDate", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientName", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientSexID", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientAge", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SampleType", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("FeeType", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SamplingDate", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ApplySection", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ApplyArea", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("BedNO", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SendDoctor", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SendDate", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("CheckDoctor", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ReportDoctor", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("Diagnose", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("Memo", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientID", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("MachineCode", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("Remark", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ResultID", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientType", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("BarCode", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ReportSection", ""); xmlResult.SetNodeValue("response", xe);

                    // The List element is created with no value and acts only as a container.
                    // Items are appended to it first, and the whole List is attached to the
                    // response after the loop.
                    XmlElement xeList = xmlResult.CreateNode("List", null);
                    // One Item is produced per row of the time query. Because dual returns a
                    // single row, Rows.Count is 1 in practice, only j = 0 runs, and the List holds
                    // exactly one Item.
                    for (int j = 0; j < dtTime.Rows.Count; j++)
                    {
                        // Each Item gets the same eight child elements in a fixed order, each with
                        // an empty value. They are appended directly to the Item, not through
                        // SetNodeValue, so they nest under Item rather than under response.
                        XmlElement xeItem = xmlResult.CreateNode("Item", null);
                        xe = xmlResult.CreateNode("ItemCode", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("ItemName", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("ItemValue", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("ItemFlag", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("Unit", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("Reference", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("ReferenceShow", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("CheckWay", ""); xeItem.AppendChild(xe);

                        xeList.AppendChild(xeItem);
                    }
                    // The List is attached last, so in the response it follows ResultCode,
                    // ErrorMsg and all the report fields.
                    xmlResult.SetNodeValue("response", xeList);
                }
                else
                {
                    // The failure branch writes ResultCode "-1" and a failure message. It then
                    // builds the same fields as the success branch, so a caller parses an
                    // identical structure whatever the outcome.
                    XmlElement xe = xmlResult.CreateNode("ResultCode", "-1"); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ErrorMsg", "查询患者未打印检验报告的详细信息（his 提取数据）失败!"); xmlResult.SetNodeValue("response", xe);

                    xe = xmlResult.CreateNode("ReportID", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ReportType", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SampleNO", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("TestDate", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ReportDate", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientName", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientSexID", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientAge", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SampleType", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("FeeType", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SamplingDate", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ApplySection", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ApplyArea", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("BedNO", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SendDoctor", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("SendDate", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("CheckDoctor", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ReportDoctor", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("Diagnose", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("Memo", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientID", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("MachineCode", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("Remark", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ResultID", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("PatientType", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("BarCode", ""); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ReportSection", ""); xmlResult.SetNodeValue("response", xe);

                    // Here the List always gets exactly one empty Item, not one per row, because
                    // there are no rows to loop over. This matches the single Item the success
                    // path produces from dual.
                    XmlElement xeList = xmlResult.CreateNode("List", null);

                    XmlElement xeItem = xmlResult.CreateNode("Item", null);
                    xe = xmlResult.CreateNode("ItemCode", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("ItemName", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("ItemValue", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("ItemFlag", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("Unit", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("Reference", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("ReferenceShow", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("CheckWay", ""); xeItem.AppendChild(xe);

                    xeList.AppendChild(xeItem);

                    xmlResult.SetNodeValue("response", xeList);
                }
            }
            catch (Exception ex)
            {
                // The catch block writes ResultCode "-1", and ErrorMsg carries the prefix text
                // followed by ex.ToString(), which includes the exception type, message and stack
                // trace. xmlResult is not recreated here, so whatever the try block already wrote
                // to it is still present when these nodes are added.
                XmlElement xeError = xmlResult.CreateNode("ResultCode", "-1"); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ErrorMsg", "系统错误：" + ex.ToString()); xmlResult.SetNodeValue("response", xeError);

                // The same report fields as the other two branches are repeated with empty values,
                // so even an exception response has the full field layout.
                xeError = xmlResult.CreateNode("ReportID", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ReportType", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("SampleNO", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("TestDate", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ReportDate", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("PatientName", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("PatientSexID", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("PatientAge", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("SampleType", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("FeeType", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("SamplingDate", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ApplySection", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ApplyArea", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("BedNO", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("SendDoctor", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("SendDate", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("CheckDoctor", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ReportDoctor", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("Diagnose", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("Memo", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("PatientID", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("MachineCode", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("Remark", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ResultID", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("PatientType", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("BarCode", ""); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ReportSection", ""); xmlResult.SetNodeValue("response", xeError);

                // As in the failure branch, the List gets one Item with the eight empty item
                // fields. The List is then attached as the last node of the response.
                XmlElement xeList = xmlResult.CreateNode("List", null);

                    XmlElement xeItem = xmlResult.CreateNode("Item", null);
                    xeError = xmlResult.CreateNode("ItemCode", ""); xeItem.AppendChild(xeError);
                    xeError = xmlResult.CreateNode("ItemName", ""); xeItem.AppendChild(xeError);
                    xeError = xmlResult.CreateNode("ItemValue", ""); xeItem.AppendChild(xeError);
                    xeError = xmlResult.CreateNode("ItemFlag", ""); xeItem.AppendChild(xeError);
                    xeError = xmlResult.CreateNode("Unit", ""); xeItem.AppendChild(xeError);
                    xeError = xmlResult.CreateNode("Reference", ""); xeItem.AppendChild(xeError);
                    xeError = xmlResult.CreateNode("ReferenceShow", ""); xeItem.AppendChild(xeError);
                    xeError = xmlResult.CreateNode("CheckWay", ""); xeItem.AppendChild(xeError);

                    xeList.AppendChild(xeItem);

                xmlResult.SetNodeValue("response", xeList);
            }
            // Every path reaches this return, because the catch block does not rethrow. The caller
            // therefore always receives an XML string and learns the outcome only from ResultCode.
            return xmlResult.GetXmlString();
        }

        /// <summary>
        /// 更新检验报告打印状态（his 提取数据）
        /// </summary>
        /// <param name="strXML">
        ///<![CDATA[
        /// <root>
        ///     <request>
        ///          <TransCode></TransCode>    
        ///          <ReportID></ReportID>    
        ///          <ReportClass></ReportClass>    
        ///          <UserID></UserID>    
        ///      </request>
        /// </root>
        /// ]]>
        /// </param>
        /// <returns>XML</returns>
        [WebMethod(Description = "更新检验报告打印状态（his 提取数据）")]
        public string UpdateLaboratoryPrintStatus(string strXML)
        {
            // The request fields are the same as in QueryLaboratoryDetail, but the response holds
            // only ResultCode and ErrorMsg, with no report fields or List. As before, the response
            // document is created outside the try block so that the catch block can write to it.
            ToXML xmlResult = new ToXML();
            xmlResult.CreatXml();
            try
            {
                // The caller's XML is loaded into its own ToXML instance. Its four request values
                // are read in the same order and from the same paths as in the detail query.
                ToXML myxml = new ToXML();
                myxml.CreatXml(strXML);
                string TransCode = myxml.GetFirstValue("request/TransCode");
                string ReportID = myxml.GetFirstValue("request/ReportID");
                string ReportClass = myxml.GetFirstValue("request/ReportClass");
                string UserID = myxml.GetFirstValue("request/UserID");

                // As in QueryLaboratoryDetail, only the server-time query decides the outcome. One
                // or more returned rows count as a successful status update.
                string sql = "select  sysdate as systemdate from dual";
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sql);
                if (dtTime != null && dtTime.Rows.Count > 0)//执行sql成功
                {
                    // Success produces exactly two nodes: ResultCode "0" and a success message in
                    // ErrorMsg.
                    XmlElement xe = xmlResult.CreateNode("ResultCode", "0");
                    xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ErrorMsg", "成功更新检验报告打印状态（his 提取数据）!");
                    xmlResult.SetNodeValue("response", xe);
                }
                else
                {
                    // A null or empty result produces ResultCode "-1" with a failure message,
                    // keeping the same two-node shape as success.
                    XmlElement xe = xmlResult.CreateNode("ResultCode", "-1");
                    xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ErrorMsg", "更新检验报告打印状态（his 提取数据）失败!");
                    xmlResult.SetNodeValue("response", xe);
                }
            }
            catch (Exception ex)
            {
                // An exception also yields the two-node shape. ErrorMsg holds the prefix and the
                // full ex.ToString() text, added after anything the try block had already written.
                XmlElement xeError = xmlResult.CreateNode("ResultCode", "-1"); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ErrorMsg", "系统错误：" + ex.ToString()); xmlResult.SetNodeValue("response", xeError);
            }
            // The serialized response is returned on every path, including after an exception.
            return xmlResult.GetXmlString();
        }

        /// <summary>
        /// 查询患者未打印的检查报告列表（his 提取数据）
        /// </summary>
        /// <param name="strXML">
        ///<![CDATA[
        /// <root>
        ///     <request>
        ///          <TransCode></TransCode>    
        ///          <CardTypeID></CardTypeID>    
        ///          <CardNO></CardNO>    
        ///          <PatientID></PatientID>    
        ///          <UserID></UserID>    
        ///      </request>
        /// </root>
        /// ]]>
        /// </param>
        /// <returns>XML</returns>
        [WebMethod(Description = "查询患者未打印的检查报告列表（his 提取数据）")]
        public string QueryExaminationRecordList(string strXML)
        {
            // This request identifies the patient by card type, card number and patient ID rather
            // than by report. The response is a List of report summaries with five fields each.
            // The response document again lives outside the try block so that the catch block and
            // the return can use it.
            ToXML xmlResult = new ToXML();
            xmlResult.CreatXml();
            try
            {
                // The five request values are read from paths relative to the root, matching the
                // layout in the summary above.
                ToXML myxml = new ToXML();
                myxml.CreatXml(strXML);
                string TransCode = myxml.GetFirstValue("request/TransCode");
                string CardTypeID = myxml.GetFirstValue("request/CardTypeID");
                string CardNO = myxml.GetFirstValue("request/CardNO");
                string PatientID = myxml.GetFirstValue("request/PatientID");
                string UserID = myxml.GetFirstValue("request/UserID");

                // The outcome again depends only on whether the server-time query returns at least
                // one row.
                string sql = "select  sysdate as systemdate from dual";
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sql);
                if (dtTime != null && dtTime.Rows.Count > 0)//执行sql成功
                {
                    // On success ResultCode "0" and a success message come first. The List of
                    // items is appended after them.
                    XmlElement xe = xmlResult.CreateNode("ResultCode", "0");
                    xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ErrorMsg", "成功查询患者未打印的检查报告列表（his 提取数据）!");
                    xmlResult.SetNodeValue("response", xe);

                    XmlElement xeList = xmlResult.CreateNode("List", null);
                    // One Item is built per returned row. With dual's single row, the loop runs
                    // once, for j = 0, giving one Item.
                    for (int j = 0; j < dtTime.Rows.Count; j++)
                    {
                        // Each Item carries five empty fields in a fixed order. The failure branch
                        // and the catch block use the same five names and order, so any change
                        // here must be copied to both.
                        XmlElement xeItem = xmlResult.CreateNode("Item", null);
                        xe = xmlResult.CreateNode("ReportID", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("ReportTime", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("ReportClass", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("ReportPrintD", ""); xeItem.AppendChild(xe);
                        xe = xmlResult.CreateNode("ReportNum", ""); xeItem.AppendChild(xe);

                        xeList.AppendChild(xeItem);
                    }
                    // The List is attached after all Items have been appended, so it is the last
                    // child of response.
                    xmlResult.SetNodeValue("response", xeList);
                }
                else
                {
                    // The failure branch writes ResultCode "-1" and a failure message. It then
                    // still adds a List with one empty Item, so callers can read the List on every
                    // outcome.
                    XmlElement xe = xmlResult.CreateNode("ResultCode", "-1"); xmlResult.SetNodeValue("response", xe);
                    xe = xmlResult.CreateNode("ErrorMsg", "查询患者未打印的检查报告列表（his 提取数据）失败!"); xmlResult.SetNodeValue("response", xe);

                    XmlElement xeList = xmlResult.CreateNode("List", null);
                    XmlElement xeItem = xmlResult.CreateNode("Item", null);
                    xe = xmlResult.CreateNode("ReportID", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("ReportTime", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("ReportClass", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("ReportPrintD", ""); xeItem.AppendChild(xe);
                    xe = xmlResult.CreateNode("ReportNum", ""); xeItem.AppendChild(xe);

                    xeList.AppendChild(xeItem);

                    xmlResult.SetNodeValue("response", xeList);
                }
            }
            catch (Exception ex)
            {
                // In the catch block, ErrorMsg holds the prefix and the full exception text. It is
                // followed by the same single-Item List shape as the other branches.
                XmlElement xeError = xmlResult.CreateNode("ResultCode", "-1"); xmlResult.SetNodeValue("response", xeError);
                xeError = xmlResult.CreateNode("ErrorMsg", "系统错误：" + ex.ToString()); xmlResult.SetNodeValue("response", xeError);
                XmlElement xeList = xmlResult.CreateNode("List", null);
                XmlElement xeItem = xmlResult.CreateNode("Item", null);
                xeError = xmlResult.CreateNode("ReportID", ""); xeItem.AppendChild(xeError);
                xeError = xmlResult.CreateNode("ReportTime", ""); xeItem.AppendChild(xeError);
                xeError = xmlResult.CreateNode("ReportClass", ""); xeItem.AppendChild(xeError);
                xeError = xmlResult.CreateNode("ReportPrintD", ""); xeItem.AppendChild(xeError);
                xeError = xmlResult.CreateNode("ReportNum", ""); xeItem.AppendChild(xeError);
                xeList.AppendChild(xeItem);
                xmlResult.SetNodeValue("response", xeList);
            }
            // The response is serialized and returned on every path, so callers always get an XML
            // string and must check ResultCode.
            return xmlResult.GetXmlString();
        }
        #endregion
    }
}
