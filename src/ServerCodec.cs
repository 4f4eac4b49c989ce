/*
 * Turns the server's XML answer into a flat list of Template objects. ParseResponse reads the
 * status attribute of /ICA/Answer/Body. On ok it walks OK/Mandate, then PayParent, then
 * Configuration, emitting one Template per Configuration; on error it converts the server's code
 * and message into a BicaRaComException. The two helpers enforce the expected structure by
 * throwing ArgumentException when an element is not unique or an attribute is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;

namespace BicaRaCom
{
    //////////////////////////////////////////////////////////////////////////
    /// Decoding from the XML format
    public class ServerCodec
    {
        private static log4net.ILog log =
            log4net.LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Requires exactly one match for xpath relative to root_node; zero matches and several
        /// matches both throw, so a duplicated Body is rejected as firmly as a missing one.
        /// </summary>
        private static XmlNode GetSingleElement(XmlNode root_node, string xpath)
        {
            XmlNodeList correctNodes = root_node.SelectNodes(xpath);
            if (correctNodes.Count != 1)
            {
                throw new System.ArgumentException(
                        String.Format("There are {0} nodes for xpath expression {1} in node {2}",
                        correctNodes.Count, xpath, root_node.Name),
                    "server_response");
            }
            return correctNodes[0];
        }

        private static string GetAttrValue(XmlNode node, string attr_name)
        {
            // The indexer returns null for a missing attribute, which is turned into an exception;
            // an attribute that is present with an empty value passes as an empty string.
            XmlAttribute attr = node.Attributes[attr_name];
            if (attr == null)
            {
                throw new System.ArgumentException(String.Format("Node {0} has no attribute named {1}", node.Name, attr_name,
                        "server_response"));
            }

            return attr.Value;
        }

        public static List<Template> ParseResponse(string server_response)
        {
            List<Template> templates = new List<Template>();

            XmlDocument xml = new XmlDocument();
            log.Debug("parsing server response");
            xml.LoadXml(server_response);

            XmlNode body_node = GetSingleElement(xml, "/ICA/Answer/Body");
            string status = GetAttrValue(body_node, "status");
            log.InfoFormat("Body status is {0}", status);

            switch (status)
            {
                case "ok":
                    break;
                case "error":
                    XmlNode code_node = GetSingleElement(body_node, "Error/Code");
                    XmlNode msg_node = GetSingleElement(body_node, "Error/Message");
                    // The server's numeric code is offset by ServerError, so Code 5 becomes 0x105;
                    // non-numeric Code text makes Int32.Parse throw FormatException instead.
                    throw new BicaRaComException(msg_node.InnerText,
                         BicaRaComException.ErrorCode.ServerError + Int32.Parse(code_node.InnerText));
                default:
                    throw new System.ArgumentException("Unknown Body status", "server_response");
            }

            // Without OK/Mandate elements the list stays empty and no exception is raised here;
            // Init decides what an empty result means.
            XmlNodeList mandate_list = body_node.SelectNodes("OK/Mandate");
            log.InfoFormat("Server returned {0} mandates", mandate_list.Count);

            foreach (XmlNode mandate in mandate_list)
            {
                string mandate_id = GetAttrValue(mandate, "id");
                string mandate_name = GetAttrValue(mandate, "name");
                
                XmlNodeList pp_nodes = mandate.SelectNodes("PayParent");
                foreach (XmlNode pay_parent in pp_nodes)
                {
                    string pp_id = GetAttrValue(pay_parent, "id");
                    string pp_name = GetAttrValue(pay_parent, "name");

                    XmlNodeList config_nodes = pay_parent.SelectNodes("Configuration");
                    foreach (XmlNode config in config_nodes)
                    {
                        string config_desc = GetAttrValue(config, "description");
                        string config_content = config.InnerText;
                        // Mandate id and name are joined with a space, so id 7 and name Main give
                        // "7 Main"; the Configuration inner text is kept still encoded.
                        templates.Add(new Template(mandate_id + " " + mandate_name, 
                            pp_id, pp_name, config_desc, config_content));
                    }
                }
            }
            return templates;
        }
    }
}
