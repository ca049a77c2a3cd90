/*
 * Tests TApplication's first launch, later launch, reload and restore, its current-user lookups,
 * the server addresses it builds, and the view model that reads from it. The assembly attribute
 * makes tests run one at a time, because they share the static settings and the isolated store.
 * StoreTest's constructor wipes both before each test. Expectations rest on the packaged address
 * book, whose top department is 三国诸侯 and whose default user location is /三国诸侯/刘备部/作战部.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ContacterBook.Data;
using ContacterBook.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ContacterBook.Tests
{
    /// <summary>
    /// Each test starts from an empty store, and the next initialize takes it for a first launch.
    /// </summary>
    public abstract class StoreTest
    {
        /// <summary>
        /// A book whose top department is 蜀 with one person, 赵云, so a test can tell by the top's
        /// name whether the stored copy or the packaged one was loaded.
        /// </summary>
        protected const string StoredBook = "<通讯录><部门><名称>蜀</名称><员工><名称>赵云</名称><电话 类型=\"手机\">13900000099</电话></员工></部门></通讯录>";

        protected StoreTest()
        {
            IsolatedStorageFile.GetUserStoreForApplication().Remove();
            TApplication.ApplicationSettings["initDataFileSymbol"] = "";
        }
    }

    public class ApplicationTests : StoreTest
    {
        [Fact]
        public void FirstLaunchClearsTheStoredBookAndWritesDefaults()
        {
            // The book file and a location are written before initialize, so the test can see that
            // a first launch discards both and brings back the packaged top and the default
            // location.
            TFileOperate.newFolder("TestData");
            TFileOperate.newFile("TestData/address.xml", StoredBook);
            TApplication.ApplicationSettings["UserLocation"] = "/蜀";

            TApplication.initialize();

            Assert.Equal("三国诸侯", TApplication.getTopDepart().name);
            Assert.Equal("1", TApplication.getHeaderForKey("版本"));
            Assert.Equal("/三国诸侯/刘备部/作战部", TApplication.ApplicationSettings["UserLocation"]);
            Assert.Equal("", TApplication.ApplicationSettings["UserName"]);
        }

        [Fact]
        public void LaterLaunchKeepsSettingsAndLoadsTheStoredBook()
        {
            // The first initialize sets up the store; saving the changed location afterwards makes
            // the second initialize a later launch, which keeps the setting and reads the stored
            // book instead of the packaged one.
            TApplication.initialize();
            TApplication.ApplicationSettings["UserLocation"] = "/三国诸侯/曹操部";
            TApplication.ApplicationSettings.Save();
            TFileOperate.newFile("TestData/address.xml", StoredBook);

            TApplication.initialize();

            Assert.Equal("/三国诸侯/曹操部", TApplication.ApplicationSettings["UserLocation"]);
            Assert.Equal("蜀", TApplication.getTopDepart().name);
        }

        [Fact]
        public void MalformedStoredBookFallsBackToThePackagedOne()
        {
            // The stored book is loaded once first, so that the later fallback shows up as a
            // change of top department.
            TApplication.initialize();
            TFileOperate.newFile("TestData/address.xml", StoredBook);
            TApplication.reload();
            // Truncated XML makes the parser fail on the next reload; the test expects the
            // packaged book back and the broken stored file deleted.
            TFileOperate.newFile("TestData/address.xml", "<通讯录><部门>");

            TApplication.reload();

            Assert.Equal("三国诸侯", TApplication.getTopDepart().name);
            Assert.Equal("1", TApplication.getHeaderForKey("版本"));
            Assert.False(IsolatedStorageFile.GetUserStoreForApplication().FileExists("TestData/address.xml"));
        }

        [Fact]
        public void MainViewModelListsOwnParentAndTopDepartments()
        {
            MainViewModel model = new MainViewModel();

            // The lists follow the default location: the own department's two members, then the
            // parent's persons followed by its sub-departments, then the top's sub-departments.
            Assert.Equal(new[] { "关羽", "张飞" }, model.OwnDepartCollection.Select(i => i.Name));
            Assert.Equal(new[] { "刘备", "诸葛亮", "作战部", "后勤部" }, model.OtherDepartCollection.Select(i => i.Name));
            Assert.Equal(new[] { "刘备部", "曹操部" }, model.AllDepartCollection.Select(i => i.Name));
            Assert.Equal("/Images/person.png", model.OwnDepartCollection[0].DepartOrPersonSource);
            // Index 1 of 关羽's fields is his short number.
            Assert.Equal("8900016", model.OwnDepartCollection[0].Person.fields[1].value);
            // Index 2 is the first department after the parent's two persons, so its parent link
            // must be the very object that getCurrentUserDepartParent returns.
            Assert.Same(TApplication.getCurrentUserDepartParent(), model.OtherDepartCollection[2].Depart.parent);
            Assert.Equal("/Images/department.png", model.AllDepartCollection[1].DepartOrPersonSource);
        }

        [Fact]
        public void SignedInUserMovesTheLocationToTheirDepartment()
        {
            TApplication.initialize();
            // setOnesLocation returns the person whose phone field holds the number and rewrites
            // UserLocation to that person's department path; the current-user getters then follow
            // the new path.
            TApplication.ApplicationSettings["UserName"] = "8800002";

            Assert.Equal("郭嘉", TApplication.setOnesLocation("8800002").name);

            Assert.Equal("/三国诸侯/曹操部/谋士部", TApplication.ApplicationSettings["UserLocation"]);
            Assert.Equal("谋士部", TApplication.getCurrentUserDepart().name);
            Assert.Equal("曹操部", TApplication.getCurrentUserDepartParent().name);
            Assert.Equal("郭嘉", TApplication.getCurrentUser().name);
        }

        [Fact]
        public void CurrentUserRulesAtTheEdges()
        {
            TApplication.initialize();

            // an unknown number leaves the location as it was
            Assert.Null(TApplication.setOnesLocation("12345"));
            Assert.Equal("/三国诸侯/刘备部/作战部", TApplication.ApplicationSettings["UserLocation"]);
            // With UserName empty after a first launch, no person is found as the current user.
            Assert.Null(TApplication.getCurrentUser());

            // a missing department stops the walk at the last one found
            TApplication.ApplicationSettings["UserLocation"] = "/三国诸侯/刘备部/无此部";
            Assert.Equal("刘备部", TApplication.getCurrentUserDepart().name);

            // the top department is its own parent
            TApplication.ApplicationSettings["UserLocation"] = "/三国诸侯";
            Assert.Same(TApplication.getTopDepart(), TApplication.getCurrentUserDepartParent());
        }

        [Fact]
        public void RestoreSignsInTheDefaultUserOnThePackagedBook()
        {
            TApplication.initialize();
            // The location and the stored book are both changed first, so that restore has
            // something to undo.
            TApplication.setOnesLocation("8800002");
            TFileOperate.newFile("TestData/address.xml", StoredBook);

            TApplication.restoreInitDataAndSetting();

            Assert.Equal("三国诸侯", TApplication.getTopDepart().name);
            Assert.Equal("/三国诸侯/刘备部/作战部", TApplication.ApplicationSettings["UserLocation"]);
            Assert.Equal("关羽", TApplication.getCurrentUser().name);
        }

        [Fact]
        public void ReloadDropsTheCacheAndReadsTheStoredBook()
        {
            TApplication.initialize();
            // A cache file and a new stored book are both written, so the test can check that
            // reload deletes the cache and parses the stored XML, with 赵云 as the top's first
            // person.
            TFileOperate.newFile(TApplication.fastDataPath, "cache");
            TFileOperate.newFile("TestData/address.xml", StoredBook);

            TApplication.reload();

            Assert.Equal("赵云", TApplication.getTopDepart().persons[0].name);
            Assert.False(IsolatedStorageFile.GetUserStoreForApplication().FileExists(TApplication.fastDataPath));
        }

        [Fact]
        public void ServerUrlsAreBuiltFromTheSettings()
        {
            TApplication.initialize();

            // Both addresses are ProtocolAndHostName followed by /gets.tcf with the action, phone
            // and pass query values in that order.
            Assert.Equal("http://addressbook.example/gets.tcf?action=getversion&phone=139&pass=pw", TApplication.getCheckVersionURL("139", "pw"));
            Assert.Equal("http://addressbook.example/gets.tcf?action=addressbooks&phone=139&pass=pw", TApplication.getGetAddressBookURL("139", "pw"));
        }

        [Fact]
        public void DataFileUrlIsTheFileTheServerNames()
        {
            // Binding to port 0 lets the system choose a free port, which is released again so the
            // server can take it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The server loops forever on a background task; the loop below waits up to about five
            // seconds, 50 tries 100 ms apart, until it accepts connections.
            Task.Run(() => AddressBookServer.Program.Main(new[] { port.ToString() }));
            for (int i = 0; i < 50 && !TryConnect(port); i++)
            {
                Thread.Sleep(100);
            }
            TApplication.initialize();
            // The number has to be a 电话 value in the packaged book the server reads, since only
            // then does the reply carry a 文件 element, which getDataFileURL appends to the host.
            TApplication.ApplicationSettings["UserName"] = "13800000003";
            TApplication.ApplicationSettings["ProtocolAndHostName"] = "http://127.0.0.1:" + port;

            Assert.Equal("http://127.0.0.1:" + port + "/addressbooks/13800000003.xml", TApplication.getDataFileURL());

            // an unknown phone, then no server at all: the message is shown and no address returned
            TApplication.ApplicationSettings["UserName"] = "99999";
            // An unknown phone gets a reply without 文件, so no address comes back.
            Assert.Null(TApplication.getDataFileURL());
            // The probe is opened and closed again to find a port where nothing listens, so the
            // request can't connect.
            probe.Start();
            TApplication.ApplicationSettings["ProtocolAndHostName"] = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Assert.Null(TApplication.getDataFileURL());
        }

        private static bool TryConnect(int port)
        {
            try
            {
                // A successful connection is closed at once; only a SocketException counts as the
                // server not listening yet.
                new TcpClient("127.0.0.1", port).Dispose();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void DefaultBatchSendNumbersSplitsTheSetting()
        {
            TApplication.initialize();
            // With the setting at its first-launch value, the list is empty.
            Assert.Empty(TApplication.defaultBatchSendNumbers());

            // Empty parts between and after the semicolons are dropped.
            TApplication.ApplicationSettings["DefaultSendNumbers"] = "13900000001;;13900000002;";
            Assert.Equal(new[] { "13900000001", "13900000002" }, TApplication.defaultBatchSendNumbers());
        }
    }
}
