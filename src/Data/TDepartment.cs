/*
 * Models one node of a department tree: direct persons, child departments, named fields and a
 * parent back-link used to build names upward. Searches run depth-first, visiting a department's
 * own persons before its subdepartments in list order, so results and first matches follow that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ContacterBook.Model;
using System.Windows;

namespace ContacterBook.Data
{
    public class TDepartment
    {
        public string name;
        public TDepartment parent;
        public List<TField> fields = new List<TField>();
        public List<TDepartment> subDeparts = new List<TDepartment>();
        public List<TPerson> persons = new List<TPerson>();

        /// <summary>
        /// Collects the whole subtree: own persons first, then each subdepartment's result merged
        /// through addAll, so grandchildren come after the direct staff.
        /// </summary>
        public List<TPerson> getPersons()
        {
            List<TPerson> result = new List<TPerson>();
            foreach (var p  in persons)
            {
                result.Add(p);
            }
            foreach (var d in subDeparts)
            {
                result.addAll<TPerson>(d.getPersons());
            }
            return result;
        }

        /// <summary>
        /// Only this department's direct persons are tested; subdepartments are ignored.
        /// </summary>
        public List<TPerson> getPersonsByInfo(string info)
        {
            List<TPerson> result = new List<TPerson>();
            foreach (var p  in persons)
            {
                if (p.isContainInfo(info))
                {
                    result.Add(p);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts from the direct matches and appends each subdepartment's recursive matches in
        /// order.
        /// </summary>
        public List<TPerson> getPersonsByInfoRecursive(string info)
        {
            List<TPerson> result = getPersonsByInfo(info);
            foreach (var d in subDeparts)
            {
                result.addAll<TPerson>(d.getPersonsByInfoRecursive(info));
            }
            return result;
        }

        /// <summary>
        /// Looks only at direct children and returns the first whose name equals dName exactly, or
        /// null.
        /// </summary>
        public TDepartment getDepartmentByName(string dName)
        {
            foreach (var d in subDeparts)
            {
                if (d.name == dName)
                {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// One level only: direct persons come before direct subdepartments in a mixed Object list.
        /// </summary>
        public List<Object> getPersonsAndDeparts()
        {
            List<Object> result = new List<Object>();
            foreach (var p in persons)
            {
                result.Add(p);
            }
            foreach (var d in subDeparts)
            {
                result.Add(d);
            }
            return result;
        }


        /// <summary>
        /// Walks dep, not this, in preorder, adding each department with at least one direct
        /// person; ref lets a null list be created here and reach the caller.
        /// </summary>
        public void getTDepartmentList(ref List<TDepartment> resultList, TDepartment dep)
        {
            if (resultList == null)
            {
                resultList = new List<TDepartment>();
            }

            if (dep.persons.Count > 0)
            {
                resultList.Add(dep);
            }

            foreach (var d in dep.subDeparts)
            {
                getTDepartmentList(ref resultList, d);
            }
        }

        public string getPrefixNameUntil(TDepartment uDepart)
        {
            StringBuilder builder = new StringBuilder();

            // With a non-null uDepart, recursion follows parent up to uDepart (or the root) and
            // joins names with no separator, e.g. "HQ" and child "IT" give "HQIT"; a null uDepart
            // returns only name.
            if (uDepart != null && parent != null && this != uDepart)
            {
                string nameStr = parent.getPrefixNameUntil(uDepart);
                builder.Append(nameStr);
            }

            return builder.ToString() + name;

        }

        public string getLocationString()
        {
            StringBuilder builder = new StringBuilder();
            if (parent != null)
            {
                string nameStr = parent.getLocationString();
                builder.Append(nameStr); 
            }
            // A slash precedes every name, so root "HQ" yields "/HQ" and its child "IT" yields
            // "/HQ/IT".
            builder.Append('/');
            return builder.ToString() + name;
        }


        /// <summary>
        /// First match in depth-first order, or null if the subtree has none.
        /// </summary>
        public TPerson getPersonWhere(string fieldName, string value)
        {
            foreach (var p in persons)
            {
                if (p.accordWith(fieldName, value))
                {
                    return p;
                }
            }
            foreach (var d in subDeparts)
            {
                TPerson p = d.getPersonWhere(fieldName,value);
                if (p != null)
                {
                    return p;
                }
            }
            return null;
        }

        public string tostring()
        {
            return name;
        }
    }
}
