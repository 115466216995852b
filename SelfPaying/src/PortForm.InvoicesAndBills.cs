/*
 * Provides five SOAP web methods that each take an XML request string and return an XML response
 * string for invoice and bill exchanges. Every method follows the same path. It builds an empty
 * response document with ToXML and loads the request into a second ToXML. It reads request fields
 * by "request/..." paths, then runs a sysdate query through ToOracle.ExecuteSqlToDT. Whether that
 * query returns rows picks the success or failure branch, and each branch appends ResultCode,
 * ErrorMsg and a fixed set of mostly empty elements. Any exception becomes ResultCode -1 with the
 * exception text, not a SOAP fault; the shown methods keep all their state in locals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using SystemModel.DisposeModel;
using System.Xml;

namespace SelfPaying
{
    public partial class PortForm : System.Web.Services.WebService
    {

        /// <summary>
        /// Answers an invoice-detail request with ResultCode, ErrorMsg, eighteen fields from
        /// InvoiceSN to payee, and a List of key/value Items. Success gives ResultCode 0 and one
        /// Item per row of the time query. The failure and exception paths give ResultCode -1 and
        /// exactly one Item. Every path emits the same element names in the same order, so a client
        /// can read the layout without first branching on ResultCode.
        /// </summary>
        [WebMethod(Description ="获取发票列表详情")]
        public string QueryInvoiceDetail(string strXML)
        {
            // The response builder is created outside the try so the catch block can still write
            // its failure elements into this same document. CreatXml() is called on it before any
            // node is created.
            ToXML  clsSendXml= new ToXML();
            clsSendXml.CreatXml();

            try
            {
                // A separate ToXML holds the parsed request. Any exception while loading strXML or
                // reading values from it lands in the catch below, which reports ResultCode -1.
                ToXML objXml = new ToXML();
                objXml.CreatXml(strXML);
                // Values are read with paths rooted at the request element. The same "request/"
                // prefix is used for each field below.
                string strTransCode = objXml.GetFirstValue("request/TransCode");
                //交易编码

                string strPatientId = objXml.GetFirstValue("request/PatientID");
                //病人标识

                string strInvoiceId = objXml.GetFirstValue("request/InvoiceID");
                //发票ID

                string strUserID = objXml.GetFirstValue("request/UserID");
                //用户ID
                




                string sqlTime = "select  sysdate as systemdate from dual";
                // The outcome of this query decides the branch. A non-null table with at least one
                // row selects the success response, and a null or empty table selects the failure
                // response. A thrown exception goes to the catch.
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sqlTime);

                // The null test must come first so that Rows is never read on a null table. The
                // count test sends an empty result to the failure branch.
                if (dtTime != null && dtTime.Rows.Count > 0)
                {
                    //成功返回结果
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "0");
                    // Each element is handed to SetNodeValue with the "response" path right after
                    // CreateNode builds it. The failure and exception branches repeat the same
                    // call sequence, so all three share one element order.
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "成功获取发票列表详情！");
                    clsSendXml.SetNodeValue("response", xNode1);
                    // InvoiceSN through payee are built with empty strings on every path. The
                    // second CreateNode argument is the value each element carries.
                    XmlElement xNode2 = clsSendXml.CreateNode("InvoiceSN", "");
                    clsSendXml.SetNodeValue("response", xNode2);
                    XmlElement xNode3 = clsSendXml.CreateNode("PatientName", "");
                    clsSendXml.SetNodeValue("response", xNode3);
                    XmlElement xNode4 = clsSendXml.CreateNode("clinicNO", "");
                    clsSendXml.SetNodeValue("response", xNode4);
                    XmlElement xNode5 = clsSendXml.CreateNode("hospitalType", "");
                    clsSendXml.SetNodeValue("response", xNode5);
                    XmlElement xNode6 = clsSendXml.CreateNode("clinicType", "");
                    clsSendXml.SetNodeValue("response", xNode6);
                    XmlElement xNode7 = clsSendXml.CreateNode("cityCareType", "");
                    clsSendXml.SetNodeValue("response", xNode7);
                    XmlElement xNode8 = clsSendXml.CreateNode("cityCareCate", "");
                    clsSendXml.SetNodeValue("response", xNode8);
                    XmlElement xNode9 = clsSendXml.CreateNode("cityCareID", "");
                    clsSendXml.SetNodeValue("response", xNode9);
                    XmlElement xNode10 = clsSendXml.CreateNode("sendWindowMessage", "");
                    clsSendXml.SetNodeValue("response", xNode10);
                    XmlElement xNode11 = clsSendXml.CreateNode("payType", "");
                    clsSendXml.SetNodeValue("response", xNode11);
                    XmlElement xNode12 = clsSendXml.CreateNode("totalFee", "");
                    clsSendXml.SetNodeValue("response", xNode12);
                    XmlElement xNode13 = clsSendXml.CreateNode("totalFeeBig", "");
                    clsSendXml.SetNodeValue("response", xNode13);
                    XmlElement xNode14 = clsSendXml.CreateNode("socialAccPay", "");
                    clsSendXml.SetNodeValue("response", xNode14);
                    XmlElement xNode15 = clsSendXml.CreateNode("ownAccPay", "");
                    clsSendXml.SetNodeValue("response", xNode15);
                    XmlElement xNode16 = clsSendXml.CreateNode("otherPay", "");
                    clsSendXml.SetNodeValue("response", xNode16);
                    XmlElement xNode17 = clsSendXml.CreateNode("ownPay", "");
                    clsSendXml.SetNodeValue("response", xNode17);
                    XmlElement xNode18 = clsSendXml.CreateNode("receivable", "");
                    clsSendXml.SetNodeValue("response", xNode18);
                    XmlElement xNode19 = clsSendXml.CreateNode("payee", "");
                    clsSendXml.SetNodeValue("response", xNode19);

                    // The one-argument CreateNode builds the List container. It is filled with
                    // Item children first and then attached to the response with a single
                    // SetNodeValue call.
                    XmlElement xNode20 = clsSendXml.CreateNode("List");

                    // The loop adds one Item per row of dtTime. The sysdate query selects from
                    // Oracle's one-row dual table, so Rows.Count is normally 1 and the List gets
                    // one Item with empty key and value.
                    for (int i = 0; i < dtTime.Rows.Count; i++)
                    {

                        // Each Item is a fresh element per iteration. Reusing one element would
                        // move it instead of adding a second copy, because AppendChild relocates a
                        // node that already has a parent.
                        XmlElement xItem = clsSendXml.CreateNode("Item");


                        // key and value go under the Item with AppendChild, not SetNodeValue,
                        // because they belong inside the Item and not directly under response.
                        XmlElement xNode21 = clsSendXml.CreateNode("key", "");
                        xItem.AppendChild(xNode21);
                        XmlElement xNode22 = clsSendXml.CreateNode("value", "");
                        xItem.AppendChild(xNode22);


                        // The Item is attached to List inside the loop, so List holds as many
                        // Items as the loop ran.
                        xNode20.AppendChild(xItem);

                    }


                    // List is attached only after the loop ends, so the whole subtree goes into
                    // the response at once.
                    clsSendXml.SetNodeValue("response", xNode20);


                }
                else
                {

                    //失败返回结果
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                    // The failure branch keeps the success layout but sets ResultCode -1 and a
                    // failure ErrorMsg.
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "获取发票列表详情失败！");
                    clsSendXml.SetNodeValue("response", xNode1);
                    // The same eighteen empty fields follow, so clients that parse by element name
                    // find every element here too.
                    XmlElement xNode2 = clsSendXml.CreateNode("InvoiceSN", "");
                    clsSendXml.SetNodeValue("response", xNode2);
                    XmlElement xNode3 = clsSendXml.CreateNode("PatientName", "");
                    clsSendXml.SetNodeValue("response", xNode3);
                    XmlElement xNode4 = clsSendXml.CreateNode("clinicNO", "");
                    clsSendXml.SetNodeValue("response", xNode4);
                    XmlElement xNode5 = clsSendXml.CreateNode("hospitalType", "");
                    clsSendXml.SetNodeValue("response", xNode5);
                    XmlElement xNode6 = clsSendXml.CreateNode("clinicType", "");
                    clsSendXml.SetNodeValue("response", xNode6);
                    XmlElement xNode7 = clsSendXml.CreateNode("cityCareType", "");
                    clsSendXml.SetNodeValue("response", xNode7);
                    XmlElement xNode8 = clsSendXml.CreateNode("cityCareCate", "");
                    clsSendXml.SetNodeValue("response", xNode8);
                    XmlElement xNode9 = clsSendXml.CreateNode("cityCareID", "");
                    clsSendXml.SetNodeValue("response", xNode9);
                    XmlElement xNode10 = clsSendXml.CreateNode("sendWindowMessage", "");
                    clsSendXml.SetNodeValue("response", xNode10);
                    XmlElement xNode11 = clsSendXml.CreateNode("payType", "");
                    clsSendXml.SetNodeValue("response", xNode11);
                    XmlElement xNode12 = clsSendXml.CreateNode("totalFee", "");
                    clsSendXml.SetNodeValue("response", xNode12);
                    XmlElement xNode13 = clsSendXml.CreateNode("totalFeeBig", "");
                    clsSendXml.SetNodeValue("response", xNode13);
                    XmlElement xNode14 = clsSendXml.CreateNode("socialAccPay", "");
                    clsSendXml.SetNodeValue("response", xNode14);
                    XmlElement xNode15 = clsSendXml.CreateNode("ownAccPay", "");
                    clsSendXml.SetNodeValue("response", xNode15);
                    XmlElement xNode16 = clsSendXml.CreateNode("otherPay", "");
                    clsSendXml.SetNodeValue("response", xNode16);
                    XmlElement xNode17 = clsSendXml.CreateNode("ownPay", "");
                    clsSendXml.SetNodeValue("response", xNode17);
                    XmlElement xNode18 = clsSendXml.CreateNode("receivable", "");
                    clsSendXml.SetNodeValue("response", xNode18);
                    XmlElement xNode19 = clsSendXml.CreateNode("payee", "");
                    clsSendXml.SetNodeValue("response", xNode19);

                    // With no loop here, the failure List always holds exactly one empty Item.
                    // That matches what a one-row success produces.
                    XmlElement xNode20 = clsSendXml.CreateNode("List");



                    XmlElement xItem = clsSendXml.CreateNode("Item");


                    XmlElement xNode21 = clsSendXml.CreateNode("key", "");
                    xItem.AppendChild(xNode21);
                    XmlElement xNode22 = clsSendXml.CreateNode("value", "");
                    xItem.AppendChild(xNode22);


                    // The lone Item goes into List before List is attached, the same order the
                    // success branch uses.
                    xNode20.AppendChild(xItem);



                    clsSendXml.SetNodeValue("response", xNode20);



                }


            }
            catch (Exception ex)
            {
                //失败返回结果
                XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                // Any exception from parsing, the query or node building lands here. ErrorMsg
                // carries the "系统错误：" prefix plus ex.ToString(), which includes the exception
                // type, message and stack trace.
                clsSendXml.SetNodeValue("response", xNode);
                XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                clsSendXml.SetNodeValue("response", xNode1);
                // The placeholder fields and the one-Item List are rebuilt here so the exception
                // response keeps the shape of the other two branches.
                XmlElement xNode2 = clsSendXml.CreateNode("InvoiceSN", "");
                clsSendXml.SetNodeValue("response", xNode2);
                XmlElement xNode3 = clsSendXml.CreateNode("PatientName", "");
                clsSendXml.SetNodeValue("response", xNode3);
                XmlElement xNode4 = clsSendXml.CreateNode("clinicNO", "");
                clsSendXml.SetNodeValue("response", xNode4);
                XmlElement xNode5 = clsSendXml.CreateNode("hospitalType", "");
                clsSendXml.SetNodeValue("response", xNode5);
                XmlElement xNode6 = clsSendXml.CreateNode("clinicType", "");
                clsSendXml.SetNodeValue("response", xNode6);
                XmlElement xNode7 = clsSendXml.CreateNode("cityCareType", "");
                clsSendXml.SetNodeValue("response", xNode7);
                XmlElement xNode8 = clsSendXml.CreateNode("cityCareCate", "");
                clsSendXml.SetNodeValue("response", xNode8);
                XmlElement xNode9 = clsSendXml.CreateNode("cityCareID", "");
                clsSendXml.SetNodeValue("response", xNode9);
                XmlElement xNode10 = clsSendXml.CreateNode("sendWindowMessage", "");
                clsSendXml.SetNodeValue("response", xNode10);
                XmlElement xNode11 = clsSendXml.CreateNode("payType", "");
                clsSendXml.SetNodeValue("response", xNode11);
                XmlElement xNode12 = clsSendXml.CreateNode("totalFee", "");
                clsSendXml.SetNodeValue("response", xNode12);
                XmlElement xNode13 = clsSendXml.CreateNode("totalFeeBig", "");
                clsSendXml.SetNodeValue("response", xNode13);
                XmlElement xNode14 = clsSendXml.CreateNode("socialAccPay", "");
                clsSendXml.SetNodeValue("response", xNode14);
                XmlElement xNode15 = clsSendXml.CreateNode("ownAccPay", "");
                clsSendXml.SetNodeValue("response", xNode15);
                XmlElement xNode16 = clsSendXml.CreateNode("otherPay", "");
                clsSendXml.SetNodeValue("response", xNode16);
                XmlElement xNode17 = clsSendXml.CreateNode("ownPay", "");
                clsSendXml.SetNodeValue("response", xNode17);
                XmlElement xNode18 = clsSendXml.CreateNode("receivable", "");
                clsSendXml.SetNodeValue("response", xNode18);
                XmlElement xNode19 = clsSendXml.CreateNode("payee", "");
                clsSendXml.SetNodeValue("response", xNode19);

                XmlElement xNode20 = clsSendXml.CreateNode("List");



                XmlElement xItem = clsSendXml.CreateNode("Item");


                XmlElement xNode21 = clsSendXml.CreateNode("key", "");
                xItem.AppendChild(xNode21);
                XmlElement xNode22 = clsSendXml.CreateNode("value", "");
                xItem.AppendChild(xNode22);


                xNode20.AppendChild(xItem);



                // Like the other branches, List is attached last, after every field element.
                clsSendXml.SetNodeValue("response", xNode20);

            }

            // This single return serializes the response for all three branches. The method
            // therefore always returns a string rather than letting an exception escape.
            return clsSendXml.GetXmlString();


        }



        /// <summary>
        /// Handles a print-status update and answers with only ResultCode and ErrorMsg. The result
        /// is 0 when the sysdate query returns rows and -1 when it returns null or no rows. When
        /// anything throws, it is -1 with the exception text.
        /// </summary>
        [WebMethod(Description ="更新发票打印状态")]
        public string UpdateInvoiceStatus(string strXML)
        {
            // As in the other methods, the builder lives outside the try so the catch can write
            // into it.
            ToXML clsSendXml = new ToXML();
            clsSendXml.CreatXml();

            try
            {
                ToXML objXml = new ToXML();
                objXml.CreatXml(strXML);
                // Five fields are read from the request: TransCode, PatientID, InvoiceID,
                // clinicTrueNO and UserID.
                string strTransCode = objXml.GetFirstValue("request/TransCode");
                //交易编码
                string strPatientId = objXml.GetFirstValue("request/PatientID");
                //病人标识
                string strInvoiceId = objXml.GetFirstValue("request/InvoiceID");
                //发票ID
                string strclinicTrueNO = objXml.GetFirstValue("request/clinicTrueNO");
                //交易号
                string strUserID = objXml.GetFirstValue("request/UserID");
                //用户ID



                string sqlTime = "select  sysdate as systemdate from dual";
                // Only this query's result decides between the success and failure replies.
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sqlTime);

                // A null table or one with zero rows takes the failure branch. For example, one
                // row from dual means success.
                if (dtTime != null && dtTime.Rows.Count > 0)
                {
                    //成功返回结果
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "0");
                    // The success reply has just two elements, ResultCode 0 and its message, and
                    // no data fields follow.
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "成功更新发票打印状态！");
                    clsSendXml.SetNodeValue("response", xNode1);
                   
                }
                else
                {

                    //失败返回结果
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                    // The failure reply has the same two elements, with ResultCode -1.
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "更新发票打印状态失败！");
                    clsSendXml.SetNodeValue("response", xNode1);
                    

                }


            }
            catch (Exception ex)
            {
                //失败返回结果
                XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                // The exception reply puts the full ex.ToString() text after the "系统错误：" prefix in
                // ErrorMsg.
                clsSendXml.SetNodeValue("response", xNode);
                XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                clsSendXml.SetNodeValue("response", xNode1);
                

            }

            // The document is serialized once for whichever branch ran.
            return clsSendXml.GetXmlString();


        }



        /// <summary>
        /// Returns ResultCode, ErrorMsg and an InvoiceNO element. InvoiceNO is present with an
        /// empty value on the success, failure and exception paths alike.
        /// </summary>
        [WebMethod(Description ="获取发票号")]
        public string QueryInvoiceNo(string strXML)
        {
            // The response builder is created before the try so the catch can reuse it.
            ToXML clsSendXml = new ToXML();
            clsSendXml.CreatXml();

            try
            {
                ToXML objXml = new ToXML();
                objXml.CreatXml(strXML);
                // This request is read for TransCode and Z001 only, under the same "request/"
                // prefix.
                string strTransCode = objXml.GetFirstValue("request/TransCode");
                //交易编码
                string strZ001 = objXml.GetFirstValue("request/Z001");
                //账套编码



                string sqlTime = "select  sysdate as systemdate from dual";
                // A non-empty result selects success, and a null or empty one selects failure.
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sqlTime);

                if (dtTime != null && dtTime.Rows.Count > 0)
                {
                    //成功返回结果
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "0");
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "成功获取发票号！");
                    clsSendXml.SetNodeValue("response", xNode1);

                    // InvoiceNO is written after ResultCode and ErrorMsg, with an empty value.
                    XmlElement xNode2 = clsSendXml.CreateNode("InvoiceNO", "");
                    clsSendXml.SetNodeValue("response", xNode2);

                }
                else
                {

                    //失败返回结果
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                    // The failure branch repeats the success layout with ResultCode -1, keeping
                    // InvoiceNO so the element set does not change.
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "获取发票号失败！");
                    clsSendXml.SetNodeValue("response", xNode1);
                    XmlElement xNode2 = clsSendXml.CreateNode("InvoiceNO", "");
                    clsSendXml.SetNodeValue("response", xNode2);

                }


            }
            catch (Exception ex)
            {
                //失败返回结果
                XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                // The exception branch gives the same three elements, with the exception text in
                // ErrorMsg.
                clsSendXml.SetNodeValue("response", xNode);
                XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                clsSendXml.SetNodeValue("response", xNode1);
                XmlElement xNode2 = clsSendXml.CreateNode("InvoiceNO", "");
                clsSendXml.SetNodeValue("response", xNode2);

            }

            // This one return covers all three branches.
            return clsSendXml.GetXmlString();


        }



        /// <summary>
        /// Receives bill records under request/List and reads fifteen attributes from each matched
        /// node. It then answers with TransCode 11001, ResultCode and ErrorMsg. A single failed
        /// record read aborts the whole call into the catch.
        /// </summary>
        [WebMethod(Description = "His 账单上传")]
        public string UploadBills(string strXML)
        {
            // The builder is created outside the try so the catch can write the failure reply.
            ToXML clsSendXml = new ToXML();
            clsSendXml.CreatXml();

            try
            {
                ToXML objXml = new ToXML();
                objXml.CreatXml(strXML);
                // TransCode and BillDate are read as single values. The record data comes from the
                // List nodes below.
                string strTransCode = objXml.GetFirstValue("request/TransCode");
                //交易编码
                string billDate = objXml.GetFirstValue("request/BillDate");
                //交易日期


                objXml.GetNodes("request/List");

                // The loop reads objXml.objNodes right after GetNodes("request/List"), so that
                // call must run first. If no nodes match, the loop body never runs and only the
                // sysdate check decides the result.
                foreach (XmlNode node in objXml.objNodes)
                {
                    // Each field is an XML attribute on the matched node, not a child element.
                    // Attributes[name] returns null for an absent attribute, so .Value then throws
                    // NullReferenceException. One record missing any of the fifteen names sends
                    // the whole call to the catch with ResultCode -1.
                    string TransNO =node.Attributes["TransNO"].Value.ToString();
                            
                            
                            
                    // The attribute names must match exactly, including spellings such as
                    // OutTransNoSurce and TermianlCode. XML attribute lookup is case-sensitive.
                    string PatientNO = node.Attributes["PatientNO"].Value.ToString();
                    string PatientName = node.Attributes["PatientName"].Value.ToString();
                    string InvoiceNO = node.Attributes["InvoiceNO"].Value.ToString();
                    string OutTransNO = node.Attributes["OutTransNO"].Value.ToString();
                    string BankCardNO = node.Attributes["BankCardNO"].Value.ToString();
                    string PosNO = node.Attributes["PosNO"].Value.ToString();
                    string OperCode = node.Attributes["OperCode"].Value.ToString();
                    string TransDate = node.Attributes["TransDate"].Value.ToString();
                    string PayTypeID = node.Attributes["PayTypeID"].Value.ToString();
                    string TotalFee = node.Attributes["TotalFee"].Value.ToString();
                    string BussType = node.Attributes["BussType"].Value.ToString();
                    string OutTransNoSurce = node.Attributes["OutTransNoSurce"].Value.ToString();
                    string TermianlCode = node.Attributes["TermianlCode"].Value.ToString();
                    string OperType = node.Attributes["OperType"].Value.ToString();



                }




                string sqlTime = "select  sysdate as systemdate from dual";
                // This query runs only after every record was read without an exception.
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sqlTime);

                // Rows present gives success, and null or zero rows gives failure.
                if (dtTime != null && dtTime.Rows.Count > 0)
                {
                    //成功返回结果
                    XmlElement xNode0 = clsSendXml.CreateNode("TransCode", "11001");
                    // TransCode is written first with the fixed value 11001 in every branch,
                    // whatever TransCode the request carried.
                    clsSendXml.SetNodeValue("response", xNode0);
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "0");
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "His 账单上传成功！");
                    clsSendXml.SetNodeValue("response", xNode1);
                    

                }
                else
                {

                    //失败返回结果
                    XmlElement xNode0 = clsSendXml.CreateNode("TransCode", "11001");
                    clsSendXml.SetNodeValue("response", xNode0);
                    // The failure branch keeps TransCode first, then ResultCode -1 and the failure
                    // message.
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "His 账单上传失败！");
                    clsSendXml.SetNodeValue("response", xNode1);
                    

                }


            }
            catch (Exception ex)
            {
                //失败返回结果
                XmlElement xNode0 = clsSendXml.CreateNode("TransCode", "11001");
                // An exception, including one from a missing attribute above, still produces
                // TransCode 11001 first.
                clsSendXml.SetNodeValue("response", xNode0);
                XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                clsSendXml.SetNodeValue("response", xNode);
                // ErrorMsg holds ex.ToString(), so an aborted record read reports a
                // NullReferenceException here.
                XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                clsSendXml.SetNodeValue("response", xNode1);
                

            }

            // This single return serializes whichever branch ran.
            return clsSendXml.GetXmlString();


        }



        /// <summary>
        /// Answers a reconciliation request with TransCode 11001, ResultCode, ErrorMsg, an empty
        /// BillDate and a List of Item records. Each Item has fifteen empty child elements named
        /// like the attributes UploadBills reads. In this response they are elements, not
        /// attributes.
        /// </summary>
        [WebMethod( Description = "获取 His 对账单")]
        public string GetBills(string strXML)
        {
            // The builder is created outside the try so the catch can write the failure reply into
            // it.
            ToXML clsSendXml = new ToXML();
            clsSendXml.CreatXml();

            try
            {
                ToXML objXml = new ToXML();
                objXml.CreatXml(strXML);
                // The request carries TransCode and BillDate under "request/".
                string strTransCode = objXml.GetFirstValue("request/TransCode");
                //交易编码

                string billDate = objXml.GetFirstValue("request/BillDate");
                //交易日期


                



                string sqlTime = "select  sysdate as systemdate from dual";
                // Only this query decides the branch, not the requested BillDate.
                DataTable dtTime = ToOracle.ExecuteSqlToDT(sqlTime);

                // A non-null table with rows gives success, and anything else gives failure.
                if (dtTime != null && dtTime.Rows.Count > 0)
                {
                    //成功返回结果
                    XmlElement xNode0 = clsSendXml.CreateNode("TransCode", "11001");
                    clsSendXml.SetNodeValue("response", xNode0);
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "0");
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "成功获取 His 对账单！");
                    clsSendXml.SetNodeValue("response", xNode1);
                    // BillDate is written as an empty element after ErrorMsg.
                    XmlElement xNode2 = clsSendXml.CreateNode("BillDate", "");
                    clsSendXml.SetNodeValue("response", xNode2);

                    // List is built detached, filled, and then attached once.
                    XmlElement xNode3 = clsSendXml.CreateNode("List");

                    // One Item is added per result row. A one-row sysdate result from dual gives
                    // one Item holding fifteen empty fields.
                    for (int i = 0; i < dtTime.Rows.Count; i++)
                    {

                        // Items here use the two-argument CreateNode with an empty value, while
                        // QueryInvoiceDetail uses the one-argument form for its Items.
                        XmlElement xItem = clsSendXml.CreateNode("Item", "");


                        // The fifteen children are appended with AppendChild in a fixed order,
                        // from TransNO through OperType. The failure and exception branches repeat
                        // that order.
                        XmlElement xNode4 = clsSendXml.CreateNode("TransNO", "");
                        xItem.AppendChild(xNode4);
                        XmlElement xNode5 = clsSendXml.CreateNode("PatientNO", "");
                        xItem.AppendChild(xNode5);
                        XmlElement xNode6 = clsSendXml.CreateNode("PatientName", "");
                        xItem.AppendChild(xNode6);
                        XmlElement xNode7 = clsSendXml.CreateNode("InvoiceNO", "");
                        xItem.AppendChild(xNode7);
                        XmlElement xNode8 = clsSendXml.CreateNode("OutTransNO", "");
                        xItem.AppendChild(xNode8);
                        XmlElement xNode9 = clsSendXml.CreateNode("BankCardNO", "");
                        xItem.AppendChild(xNode9);
                        XmlElement xNode10 = clsSendXml.CreateNode("PosNO", "");
                        xItem.AppendChild(xNode10);
                        XmlElement xNode11 = clsSendXml.CreateNode("OperCode", "");
                        xItem.AppendChild(xNode11);
                        XmlElement xNode12 = clsSendXml.CreateNode("TransDate", "");
                        xItem.AppendChild(xNode12);
                        XmlElement xNode13 = clsSendXml.CreateNode("PayTypeID", "");
                        xItem.AppendChild(xNode13);
                        XmlElement xNode14 = clsSendXml.CreateNode("TotalFee", "");
                        xItem.AppendChild(xNode14);
                        XmlElement xNode15 = clsSendXml.CreateNode("BussType", "");
                        xItem.AppendChild(xNode15);
                        XmlElement xNode16 = clsSendXml.CreateNode("OutTransNoSurce", "");
                        xItem.AppendChild(xNode16);
                        XmlElement xNode17 = clsSendXml.CreateNode("TermianlCode", "");
                        xItem.AppendChild(xNode17);
                        XmlElement xNode18 = clsSendXml.CreateNode("OperType", "");
                        xItem.AppendChild(xNode18);

                        // Each finished Item joins List inside the loop.
                        xNode3.AppendChild(xItem);

                    }


                    // List is attached after all Items, as the last response element.
                    clsSendXml.SetNodeValue("response", xNode3);


                }
                else
                {

                    //失败返回结果
                    XmlElement xNode0 = clsSendXml.CreateNode("TransCode", "11001");
                    // The failure branch sends TransCode 11001, ResultCode -1, an empty BillDate
                    // and the same List shape.
                    clsSendXml.SetNodeValue("response", xNode0);
                    XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                    clsSendXml.SetNodeValue("response", xNode);
                    XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "获取 His 对账单失败！");
                    clsSendXml.SetNodeValue("response", xNode1);
                    XmlElement xNode2 = clsSendXml.CreateNode("BillDate", "");
                    clsSendXml.SetNodeValue("response", xNode2);

                    XmlElement xNode3 = clsSendXml.CreateNode("List");



                        // There is no loop here, so the failure List holds exactly one Item with
                        // all fifteen fields empty.
                        XmlElement xItem = clsSendXml.CreateNode("Item", "");


                       XmlElement xNode4 = clsSendXml.CreateNode("TransNO", "");
                        xItem.AppendChild(xNode4);
                        XmlElement xNode5 = clsSendXml.CreateNode("PatientNO", "");
                        xItem.AppendChild(xNode5);
                        XmlElement xNode6 = clsSendXml.CreateNode("PatientName", "");
                        xItem.AppendChild(xNode6);
                        XmlElement xNode7 = clsSendXml.CreateNode("InvoiceNO", "");
                        xItem.AppendChild(xNode7);
                        XmlElement xNode8 = clsSendXml.CreateNode("OutTransNO", "");
                        xItem.AppendChild(xNode8);
                        XmlElement xNode9 = clsSendXml.CreateNode("BankCardNO", "");
                        xItem.AppendChild(xNode9);
                        XmlElement xNode10 = clsSendXml.CreateNode("PosNO", "");
                        xItem.AppendChild(xNode10);
                        XmlElement xNode11 = clsSendXml.CreateNode("OperCode", "");
                        xItem.AppendChild(xNode11);
                        XmlElement xNode12 = clsSendXml.CreateNode("TransDate", "");
                        xItem.AppendChild(xNode12);
                        XmlElement xNode13 = clsSendXml.CreateNode("PayTypeID", "");
                        xItem.AppendChild(xNode13);
                        XmlElement xNode14 = clsSendXml.CreateNode("TotalFee", "");
                        xItem.AppendChild(xNode14);
                        XmlElement xNode15 = clsSendXml.CreateNode("BussType", "");
                        xItem.AppendChild(xNode15);
                        XmlElement xNode16 = clsSendXml.CreateNode("OutTransNoSurce", "");
                        xItem.AppendChild(xNode16);
                        XmlElement xNode17 = clsSendXml.CreateNode("TermianlCode", "");
                        xItem.AppendChild(xNode17);
                        XmlElement xNode18 = clsSendXml.CreateNode("OperType", "");
                        xItem.AppendChild(xNode18);

                        // The single placeholder Item is attached before List goes into the
                        // response.
                        xNode3.AppendChild(xItem);



                    // List is again the last element, matching the success layout.
                    clsSendXml.SetNodeValue("response", xNode3);



                }


            }
            catch (Exception ex)
            {
                //失败返回结果
                XmlElement xNode0 = clsSendXml.CreateNode("TransCode", "11001");
                // TransCode goes first, as in the other two branches.
                clsSendXml.SetNodeValue("response", xNode0);
                // The exception path writes ResultCode -1, with the exception text in ErrorMsg
                // and the usual placeholder BillDate and List.
                XmlElement xNode = clsSendXml.CreateNode("ResultCode", "-1");
                clsSendXml.SetNodeValue("response", xNode);
                XmlElement xNode1 = clsSendXml.CreateNode("ErrorMsg", "系统错误：" + ex.ToString());
                clsSendXml.SetNodeValue("response", xNode1);
                XmlElement xNode2 = clsSendXml.CreateNode("BillDate", "");
                clsSendXml.SetNodeValue("response", xNode2);

                XmlElement xNode3 = clsSendXml.CreateNode("List");



                // The exception path also builds exactly one empty Item.
                XmlElement xItem = clsSendXml.CreateNode("Item", "");


                XmlElement xNode4 = clsSendXml.CreateNode("TransNO", "");
                xItem.AppendChild(xNode4);
                XmlElement xNode5 = clsSendXml.CreateNode("PatientNO", "");
                xItem.AppendChild(xNode5);
                XmlElement xNode6 = clsSendXml.CreateNode("PatientName", "");
                xItem.AppendChild(xNode6);
                XmlElement xNode7 = clsSendXml.CreateNode("InvoiceNO", "");
                xItem.AppendChild(xNode7);
                XmlElement xNode8 = clsSendXml.CreateNode("OutTransNO", "");
                xItem.AppendChild(xNode8);
                XmlElement xNode9 = clsSendXml.CreateNode("BankCardNO", "");
                xItem.AppendChild(xNode9);
                XmlElement xNode10 = clsSendXml.CreateNode("PosNO", "");
                xItem.AppendChild(xNode10);
                XmlElement xNode11 = clsSendXml.CreateNode("OperCode", "");
                xItem.AppendChild(xNode11);
                XmlElement xNode12 = clsSendXml.CreateNode("TransDate", "");
                xItem.AppendChild(xNode12);
                XmlElement xNode13 = clsSendXml.CreateNode("PayTypeID", "");
                xItem.AppendChild(xNode13);
                XmlElement xNode14 = clsSendXml.CreateNode("TotalFee", "");
                xItem.AppendChild(xNode14);
                XmlElement xNode15 = clsSendXml.CreateNode("BussType", "");
                xItem.AppendChild(xNode15);
                XmlElement xNode16 = clsSendXml.CreateNode("OutTransNoSurce", "");
                xItem.AppendChild(xNode16);
                XmlElement xNode17 = clsSendXml.CreateNode("TermianlCode", "");
                xItem.AppendChild(xNode17);
                XmlElement xNode18 = clsSendXml.CreateNode("OperType", "");
                xItem.AppendChild(xNode18);

                // The Item is added to List before List is attached, the same order as the other
                // branches.
                xNode3.AppendChild(xItem);



                // The response ends with List on every path.
                clsSendXml.SetNodeValue("response", xNode3);

            }

            // This single return serializes the response for all three branches.
            return clsSendXml.GetXmlString();


        }



    }
}
