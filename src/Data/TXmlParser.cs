/*
 * Drives an XmlReader over a stream and turns its element, end-element and text nodes into calls
 * to StartElement, EndElement and Characters. Subclasses implement those calls to build their own
 * model. The fields hold state shared with subclasses: the latest text, the latest attribute and
 * the nesting depth. Parse records its outcome in success and exception instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ContacterBook.Data 
{
    public abstract class TXmlParser
    {
        /// <summary>
        /// Characters overwrites this, so an element with several text pieces keeps only the last
        /// one.
        /// </summary>
        protected string           curString="";//临时存储节点对应的字符数据  
        protected string           curAttribute;//临时存储节点对应的属性数据      
        protected string           canReadCurString;                    
        protected int              depth;
        public    bool             success;
        public    System.Exception exception;

        /**
         * @brief 解析在startElement开始收集相关属性
		 * 
		 * @param localName 节点名
         * @param attributes 节点属性
		 * @return it returns nothing
		 */
		public abstract void StartElement(string localName, List<TXmlAttribute> attributes);

        /**
		 * @return it returns nothing
		 */
		public abstract void EndElement(string localName);

        /**
         * @brief 解析非节点名称的  节点属性和字符数据
         * 
         * @param text 节点属性和字符串数据
         * @return it returns nothing
         */
		public virtual void Characters(string text)
		{
            curString = text;
		}
        
        /// <summary>
        /// Any exception from reading or from the callbacks, including malformed XML, ends the
        /// parse and is stored in exception with success set to false.
        /// </summary>
        public void Parse(Stream stream)
        {
            try
            {
                XmlReader xmlReader = XmlReader.Create(stream);
                
                xmlReader.MoveToElement();
                List<TXmlAttribute> attributes = new List<TXmlAttribute>();

                while (xmlReader.Read())
                {   
                    switch (xmlReader.NodeType)
                    {
                        //处理节点     节点属性
                        case XmlNodeType.Element:
                            // The same list is cleared and reused for every element, so callbacks
                            // must copy what they need.
                            attributes.Clear();

                            // Name is the qualified name, prefix included. A self-closing element
                            // yields only an Element node, so EndElement is not called for it.
                            string localName = xmlReader.Name;

                            for (int i = 0;i < xmlReader.AttributeCount;i++)
                            {
                                // Attributes are walked by moving the reader onto each one in
                                // turn; the next Read continues past the element.
                                if (i == 0)
                                {
                                    xmlReader.MoveToFirstAttribute();
                                }
                                else
                                {
                                    xmlReader.MoveToNextAttribute();
                                }

                                string name = xmlReader.Name;
                                string value = xmlReader.Value;

                                attributes.Add(new TXmlAttribute(name, value));
                            }

                            StartElement(localName, attributes);
                            break;

                        //处理 节点结束
                        case XmlNodeType.EndElement:
                            EndElement(xmlReader.Name);
                            break;

                        //处理 节点字符数据
                        case XmlNodeType.Text:
                            Characters(xmlReader.Value);
                            break;

                        case XmlNodeType.XmlDeclaration:
                            break;
                        
                        case XmlNodeType.EndEntity:
                            break;
                    }
                }
                xmlReader.Close();
                success = true;
            }
            catch (System.Exception e)
            {
                exception = e;
                success = false;
            }
        }

    }
}
