/*
 * One member of a department: a name, the fields read from the address book (电话 and the like)
 * and a back-link to the department that holds the member.
 */
using System;
using System.Collections.Generic;

namespace ContacterBook.Data
{
    public class TPerson
    {
        public string name;
        public TDepartment parent;
        public List<TField> fields = new List<TField>();

        /// <summary>
        /// True when a field named fieldName holds exactly value.
        /// </summary>
        public bool accordWith(string fieldName, string value)
        {
            foreach (var f in fields)
            {
                if (f.name == fieldName && f.value == value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the name or the value of any field contains info.
        /// </summary>
        public bool isContainInfo(string info)
        {
            if (name != null && name.Contains(info))
            {
                return true;
            }
            foreach (var f in fields)
            {
                if (f.value != null && f.value.Contains(info))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
