/*
 * Tests the address-book model under TApplication: parsing the XML into headers, departments,
 * persons and fields, the department tree's queries, the binary cache TFastData, the TFileOperate
 * file helpers in the isolated store, and two TUtils helpers. ParsePackaged reads the packaged
 * file through TitleContainer, so these tests see the same tree the application starts from. Each
 * test inherits StoreTest, so the file tests start from an empty store.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using ContacterBook.Data;
using Microsoft.Xna.Framework;
using Xunit;

namespace ContacterBook.Tests
{
    public class DataTests : StoreTest
    {
        /// <summary>
        /// Reads the packaged file, not one in the isolated store, and closes the stream once Parse
        /// returns.
        /// </summary>
        private static TAddBookParser ParsePackaged()
        {
            TAddBookParser parser = new TAddBookParser();
            using (Stream stream = TitleContainer.OpenStream("TestData/address.xml"))
            {
                parser.Parse(stream);
            }
            return parser;
        }

        private static string[] Names(System.Collections.Generic.IEnumerable<TPerson> persons)
        {
            return persons.Select(p => p.name).ToArray();
        }

        [Fact]
        public void ParserReadsHeadersDepartmentsPersonsAndFields()
        {
            TAddBookParser parser = ParsePackaged();

            Assert.True(parser.success);
            Assert.Equal("20110404121212", parser.headers["更新日期"]);
            // The packaged book has exactly two header elements.
            Assert.Equal(2, parser.headers.Count);
            TDepartment top = parser.topDepartment;
            Assert.Equal("三国诸侯", top.name);
            // Each field keeps its element name, its text and one attribute's value.
            Assert.Equal(new[] { "地址", "洛阳", "总部" }, new[] { top.fields[0].name, top.fields[0].value, top.fields[0].attribute });
            TPerson guanYu = top.subDeparts[0].subDeparts[0].persons[0];
            Assert.Equal("关羽", guanYu.name);
            Assert.Equal(new[] { "13900000016:手机", "8900016:短号" }, guanYu.fields.Select(f => f.value + ":" + f.attribute));
            // The parser sets each person's parent to the department object that holds it.
            Assert.Same(top.subDeparts[0].subDeparts[0], guanYu.parent);
        }

        [Fact]
        public void ParserFailsOnMalformedXml()
        {
            TAddBookParser parser = new TAddBookParser();
            // The 名称 element is never closed, so the XML is not well formed; the parser reports
            // this through success, since a throw here would fail the test.
            parser.Parse(new MemoryStream(Encoding.UTF8.GetBytes("<通讯录><部门><名称>蜀</部门>")));

            Assert.False(parser.success);
        }

        [Fact]
        public void DepartmentQueriesWalkTheTree()
        {
            TDepartment top = ParsePackaged().topDepartment;
            TDepartment liu = top.getDepartmentByName("刘备部");
            TDepartment combat = liu.getDepartmentByName("作战部");

            // getPersons takes the department's own persons first, then each sub-department's in
            // turn: 刘备 and 诸葛亮, then 作战部's two, then 糜竺 from 后勤部.
            Assert.Equal(new[] { "刘备", "诸葛亮", "关羽", "张飞", "糜竺" }, Names(liu.getPersons()));
            // getPersonsByInfo checks only the department's own persons: 关羽 also has a 139 number
            // but sits in 作战部, while the recursive form below finds matches in sub-departments.
            Assert.Equal(new[] { "刘备", "诸葛亮" }, Names(liu.getPersonsByInfo("139")));
            Assert.Equal(new[] { "诸葛亮" }, Names(liu.getPersonsByInfo("诸葛")));
            Assert.Equal(new[] { "刘备", "关羽", "张飞" }, Names(top.getPersonsByInfoRecursive("890")));
            // getDepartmentByName looks only at direct sub-departments.
            Assert.Null(top.getDepartmentByName("作战部"));
            Assert.Equal("张飞", top.getPersonWhere("电话", "8900017").name);
            // getPersonWhere compares whole values, so a prefix of 8900016 matches nothing.
            Assert.Null(top.getPersonWhere("电话", "890001"));
            Assert.Equal("/三国诸侯/刘备部/作战部", combat.getLocationString());
            // getPrefixNameUntil joins the names from the given ancestor down with no separator;
            // with null it gives only the department's own name.
            Assert.Equal("三国诸侯刘备部作战部", combat.getPrefixNameUntil(top));
            Assert.Equal("作战部", combat.getPrefixNameUntil(null));
            // Persons come before sub-departments.
            Assert.Equal(new object[] { liu.persons[0], liu.persons[1], combat, liu.subDeparts[1] }, liu.getPersonsAndDeparts());
        }

        [Fact]
        public void DepartmentListHoldsOnlyDepartmentsWithStaff()
        {
            TDepartment top = ParsePackaged().topDepartment;
            System.Collections.Generic.List<TDepartment> list = null;

            // The list starts null and is filled through ref; the top passed in is not listed, and
            // the order follows the tree depth first.
            top.getTDepartmentList(ref list, top);

            Assert.Equal(new[] { "刘备部", "作战部", "后勤部", "曹操部", "谋士部" }, list.Select(d => d.name));
        }

        [Fact]
        public void FastDataSavesAndLoadsTheBook()
        {
            TApplication.initialize();
            TAddBookParser saved = ParsePackaged();
            // The parsed tree is saved to the cache, and a fresh parser must get back headers,
            // persons, parent links, department fields and field attributes.
            new TFastData().Save(saved);

            TAddBookParser loaded = new TAddBookParser();
            Assert.True(new TFastData().Load(loaded));

            Assert.Equal(saved.headers, loaded.headers);
            TDepartment top = loaded.topDepartment;
            Assert.Equal(Names(saved.topDepartment.getPersons()), Names(top.getPersons()));
            Assert.Equal("/三国诸侯/曹操部/谋士部", top.getPersonWhere("电话", "8800002").parent.getLocationString());
            Assert.Equal(new[] { "地址", "许昌", "驻地" }, new[] { top.subDeparts[1].fields[0].name, top.subDeparts[1].fields[0].value, top.subDeparts[1].fields[0].attribute });
            Assert.Equal("短号", top.getPersonWhere("电话", "8800002").fields[1].attribute);
        }

        [Fact]
        public void FastDataLoadFailsWithoutAFile()
        {
            TApplication.initialize();

            // In an empty store there is no cache file, and Load reports false.
            Assert.False(new TFastData().Load(new TAddBookParser()));
        }

        private static string Read(string path)
        {
            using (StreamReader reader = new StreamReader(IsolatedStorageFile.GetUserStoreForApplication().OpenFile(path, FileMode.Open)))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void FileOperationsWorkInTheStore()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // newFolder creates both levels in one call, and a second newFile on the same path
            // replaces the old content.
            TFileOperate.newFolder("a/b");
            TFileOperate.newFile("a/one.txt", "old");
            TFileOperate.newFile("a/one.txt", "1");
            // copyFile also accepts a stream as its source.
            TFileOperate.copyFile(new MemoryStream(Encoding.UTF8.GetBytes("2")), "a/two.txt");

            TFileOperate.copyFile("a/one.txt", "a/b/one.txt");
            TFileOperate.moveFile("a/two.txt", "a/b/two.txt");
            TFileOperate.delFile("a/one.txt");
            // After the copy, the move and the delete, no file is left directly in a.
            Assert.Empty(store.GetFileNames("a/*"));
            Assert.Equal("1", Read("a/b/one.txt"));
            Assert.Equal("2", Read("a/b/two.txt"));

            // moveFolder moves a/b to c; delAllFile then removes c with its files and sub-folders,
            // and a folder that doesn't exist is passed over without an error.
            TFileOperate.moveFolder("a/b", "c");
            TFileOperate.newFolder("c/d");
            TFileOperate.newFile("c/d/three.txt", "3");
            TFileOperate.delAllFile("c");
            TFileOperate.delAllFile("nothere");
            Assert.False(store.DirectoryExists("a/b"));
            Assert.False(store.DirectoryExists("c"));
        }

        [Fact]
        public void CopyFolderCopiesFilesAndSubFolders()
        {
            TFileOperate.newFolder("a/b");
            TFileOperate.newFile("a/one.txt", "1");
            TFileOperate.newFile("a/two.txt", "2");
            TFileOperate.newFile("a/b/three.txt", "3");

            // copyFolder copies the files and, recursively, the sub-folder b.
            TFileOperate.copyFolder("a", "c");

            // The test sorts the names itself, so it doesn't depend on the order GetFileNames
            // returns them in.
            Assert.Equal(new[] { "one.txt", "two.txt" }, IsolatedStorageFile.GetUserStoreForApplication().GetFileNames("c/*").OrderBy(n => n));
            Assert.Equal("2", Read("c/two.txt"));
            Assert.Equal("3", Read("c/b/three.txt"));
        }

        [Fact]
        public void UtilsCountDaysAndLimitText()
        {
            // whole days only: 2 days and 23 hours count as 2
            Assert.Equal(2, TUtils.subDateDays(new DateTime(2011, 4, 4, 12, 0, 0), new DateTime(2011, 4, 1, 13, 0, 0)));
            // The count is the first date minus the second, so an earlier first date gives a
            // negative number.
            Assert.Equal(-2, TUtils.subDateDays(new DateTime(2011, 4, 2), new DateTime(2011, 4, 4)));
            // A longer text keeps limit minus one characters plus an ellipsis, here three
            // characters and …; a text no longer than the limit comes back unchanged.
            Assert.Equal("三国诸…", TUtils.StringLimitTo("三国诸侯刘备部", 4));
            Assert.Equal("三国", TUtils.StringLimitTo("三国", 4));
        }
    }
}
