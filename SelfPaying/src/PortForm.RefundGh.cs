/*
 * Takes an AES-encrypted XML refund request, decrypts it with the class key strKey, and checks the
 * caller's request id and password against the fields strID and strPassWord. Every outcome builds
 * a response/returnresult document holding returncode and errormsg, stores it in the shared field
 * strRetXml, and returns it encrypted with the same key.
 */
using System;
using System.ComponentModel.Design;
using System.Web;
using System.Web.Services;
using SystemModel;
using System.Xml;
using SystemModel.DisposeModel;

namespace SelfPaying
{
    public partial class PortForm : WebService
    {
        [WebMethod(Description = "确认退费")]
        public string RefundGh(string strXML)
        {
            try
            {
                // Decryption sits inside the try, so a bad ciphertext or wrong key ends in the
                // catch and still gets an encrypted reply.
                strXML = AESHelper.AesJieMi(strXML, strKey);
                ToXML toXML = new ToXML();
                toXML.CreatXml(strXML);
                string reqid = toXML.GetFirstValue("request/invoker/requestid");
                string reqpas = toXML.GetFirstValue("request/invoker/password");
                string orderid = toXML.GetFirstValue("request/requestdata/orderid");
                string auditOperator = toXML.GetFirstValue("request/requestdata/audopertor");
                // Both id and password must match, so a mismatch in either one gives returncode 0
                // with a credential error message.
                if (!reqid.Equals(strID) || !reqpas.Equals(strPassWord))
                {
                    ToXML toXML1 = new ToXML();
                    toXML1.CreatXml();
                    XmlElement returnresult3 = toXML1.CreateNode("returnresult", null);
                    XmlElement returncode = toXML1.CreateNode("returncode", "0");
                    returnresult3.AppendChild(returncode);
                    XmlElement errormsg = toXML1.CreateNode("errormsg", "访问用户名和密码不一致！");
                    returnresult3.AppendChild(errormsg);
                    // The returnresult element is placed under the response node before the
                    // document is turned into a string.
                    toXML1.SetNodeValue("response", returnresult3);
                    strRetXml = toXML1.GetXmlString();
                    return AESHelper.AesJiaMi(strRetXml, strKey);
                }
                else
                {
                    ToXML toXML2 = new ToXML();
                    toXML2.CreatXml();
                    XmlElement returnresult3 = toXML2.CreateNode("returnresult", null);
                    // On matching credentials this branch writes fixed text into returncode and
                    // errormsg, whatever the order values are.
                    XmlElement returncode = toXML2.CreateNode("returncode", "返回代码");
                    returnresult3.AppendChild(returncode);
                    XmlElement errormsg = toXML2.CreateNode("errormsg", "出错信息");
                    returnresult3.AppendChild(errormsg);
                    toXML2.SetNodeValue("response", returnresult3);
                    // strRetXml is a class field, and every path overwrites it just before
                    // encrypting.
                    strRetXml = toXML2.GetXmlString();
                    return AESHelper.AesJiaMi(strRetXml, strKey);
                }
            }
            catch(Exception e)
            {
                ToXML toXML2 = new ToXML();
                toXML2.CreatXml();
                XmlElement returnresult3 = toXML2.CreateNode("returnresult", null);
                XmlElement returncode = toXML2.CreateNode("returncode", "0");
                returnresult3.AppendChild(returncode);
                // The full exception text, stack trace included, goes into errormsg, encrypted
                // like any other reply.
                XmlElement errormsg = toXML2.CreateNode("errormsg", e.ToString());
                returnresult3.AppendChild(errormsg);
                toXML2.SetNodeValue("response", returnresult3);
                strRetXml = toXML2.GetXmlString();
                return AESHelper.AesJiaMi(strRetXml, strKey);
            }
        }
    }
}
