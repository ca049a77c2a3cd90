/*
 * Builds a department tree from an address-book XML stream by reacting to the element events
 * raised by TXmlParser. A state value tracks whether the reader is outside any department, inside
 * one, or inside a person. Opening 部门 pushes a new department under the current one, and closing
 * it pops back to the parent. 员工 adds a person to the current department. Captured text becomes
 * the department or person name when the closing tag is 名称. Otherwise it becomes a name/value
 * field that carries the element's first attribute. Elements closed while no department is open
 * are stored as headers.
 */
using System;
using System.Collections.Generic;

namespace ContacterBook.Data 
{
    public enum TGroupType
    {
        TGroupBase,
        TGroupTel,
        TGroupOther
    }

	public enum TXmlNodeType 
    {
		TNodeRoot,
		TNodeDepartment,
		TNodePerson,
		TNodeInfoItem
	}

	public class TAddBookParser : TXmlParser
	{
		/// <summary>
		/// Current parsing state; it starts as TNodeRoot, the enum default, and moves between
		/// states only on 部门 and 员工 tags.
		/// </summary>
		private TXmlNodeType    nodeType;
        /// <summary>
        /// Root of the parsed tree, set when a department opens with no enclosing department.
        /// </summary>
        public TDepartment      topDepartment;
        private TDepartment     curDepartment;
        private TPerson         curPerson;
        /// <summary>
        /// Text of elements closed while no department is open, keyed by element name. Add throws
        /// on a repeated name, which Parse records as a failed parse.
        /// </summary>
        public Dictionary<string,string> headers=new Dictionary<string,string>();

        

		/**
		 * @return it returns nothing
		 */
		public override void StartElement(string localName, List<TXmlAttribute> attributes)
		{
            depth++;
            switch(nodeType)
            {       
                case TXmlNodeType.TNodeRoot:

                    //开始解析到第一个部门标签
                    if(localName.Equals("部门"))
                    {
                        //创建一个部门对象
                        TDepartment parentDep   = curDepartment;
                        curDepartment           = new TDepartment();
                        curDepartment.parent    = parentDep;

                        // A nested department is linked under its parent; one with no parent
                        // becomes the top of the tree.
                        if(parentDep == null)
                        {
                           topDepartment = curDepartment;
                        }
                        else 
                        	parentDep.subDeparts.Add(curDepartment);

						nodeType = TXmlNodeType.TNodeDepartment;
                    }
                    break;

                case TXmlNodeType.TNodeDepartment:
                    if(localName.Equals("部门"))
                    {
                        TDepartment parentDep   = curDepartment;
                        curDepartment           = new TDepartment();
                        curDepartment.parent    = parentDep;

                        if(parentDep == null)
                        {
                            topDepartment = curDepartment;
                        }
                        else
                        	parentDep.subDeparts.Add(curDepartment);
                        nodeType = TXmlNodeType.TNodeDepartment;
                    }
                    else if(localName.Equals("员工"))
                    {
                        nodeType        = TXmlNodeType.TNodePerson;
                        curPerson       = new TPerson();
                        curDepartment.persons.Add(curPerson);
                        curPerson.parent = curDepartment;
                    }

                    // Only the first attribute's value is kept, and it is read when a later
                    // closing tag is turned into a field. Unlike the root case, this also records
                    // the attributes of 部门 and 员工 tags themselves.
                    if(attributes.Count > 0)
                    {
                    	curAttribute =   attributes[0].Value;
                    }             
                    break;

                case TXmlNodeType.TNodePerson:

                    if(attributes.Count > 0)
                    {
                    	curAttribute =   attributes[0].Value;
                    }  
                    break;
            }
		}

		/**
		 * @return it returns nothing
		 */
		public override void EndElement(string localName)
		{
            switch(nodeType)
            {           
                case TXmlNodeType.TNodeRoot:
                    {
                        if (depth > 0)
                        {
                            if(curString != null)
                            {
                                // curString is cleared on every close, so it is null here for a
                                // tag that held only child elements, and such containers add no
                                // header.
                                headers.Add(localName, curString);
                            }
                        }
                        break;
                    }

                case TXmlNodeType.TNodeDepartment:
                    {
                        if(localName.Equals("部门"))
                        {
                            // Pop to the enclosing department. Popping past the top returns to
                            // root state; for example, closing the outer tag of 部门>部门 takes two
                            // pops.
                            curDepartment = curDepartment.parent;
                            if(curDepartment == null)
                            {
                                // 目录结束
                                nodeType = TXmlNodeType.TNodeRoot;
                            }
                        }   
                        else if(localName.Equals("名称"))
                        {
                            curDepartment.name = curString;
                        }
                        else 
                        {
                            // Any other closing tag inside a department becomes a field; for
                            // example, <电话 t="x">123</电话> gives name 电话, value 123, attribute x.
                            TField field    = new TField();
                            field.name      = localName;
                            field.value     = curString;
                            field.attribute = curAttribute;
                            curDepartment.fields.Add(field);
                        }
                    }
                    break;

                case TXmlNodeType.TNodePerson:
                    {
                        if(localName.Equals("员工"))
                        {
                            // Returning to department state lets following 员工 or 部门 siblings be
                            // handled.
                            nodeType = TXmlNodeType.TNodeDepartment;
                        }
                        else if(localName.Equals("名称"))
                        {
                            curPerson.name = curString;
                        }
                        else 
                        {
                            TField field    = new TField();
                            field.name      = localName;
                            field.value     = curString;
                            field.attribute = curAttribute;
                            curPerson.fields.Add(field);
                        }
                    }
                    break;
            }
            
             // These are reset after every close so that the text and attribute of one element
             // cannot leak into the next field. A field whose element had no text of its own gets
             // a null value.
             curString       = null;
             curAttribute    = null;

             depth--;
		}
	}
}
