/*
 * Tests the devices list without the UI. Each test takes the list of a new WorkSpace, adds devices
 * by kind and middle point, and connects them by calling the list directly. The cases cover band
 * selection of lines, multicast groups split by routers, the connectivity check, how writeProp
 * writes repeated values, a full save and read of a network under a comma-decimal culture, and the
 * error for an XML file without its lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Xunit;

namespace SimulationSetup.Tests
{
    /// <summary>
    /// The rules of the devices list that selecting, saving and importing rest on, on the list
    /// of a canvas as the program makes it.
    /// </summary>
    public class DevicesListTests
    {
        private static DevicesList NewList()
        {
            // Taking the list from a WorkSpace keeps its selection event wired as in the program.
            DevicesList list = new WorkSpace().AllDevices;
            // Each list gets fresh templates for the three configurable kinds, so defaults such as
            // backB's in the save test come from new objects.
            list.StandardD = new KNXIPDevice();
            list.StandardR = new KNXIPRouter();
            list.StandardN = new KNXIPnetRouter();
            return list;
        }

        /// <summary>
        /// Adds a device of the kind with its middle at (x, y) and returns its index.
        /// </summary>
        private static int Add(DevicesList list, int type, int x, int y)
        {
            // No bitmap is needed outside the canvas, and the corner is the middle less 20, as on
            // the canvas.
            list.AddDevice(null, x - 20, y - 20, type, 1);
            return list.Count - 1;
        }

        private static void Connect(DevicesList list, int i1, int i2, int dy1 = 0, int dy2 = 0)
        {
            // dy1 and dy2 move the end points off the middles, -10 above and 10 below, to pick a
            // router's gate.
            Assert.True(list.AddConnectionLine(i1, i2, list[i1].MidPoint + new Size(0, dy1), list[i2].MidPoint + new Size(0, dy2)));
        }

        [Fact]
        public void ABandTakesALineOnlyWhenBothItsEndsAreInIt()
        {
            DevicesList list = NewList();
            int a = Add(list, 1, 100, 100), b = Add(list, 1, 200, 100);
            Connect(list, a, b);
            Connection line = list[a].ConnectedToList[0];

            // The bands from x 50 and from x 150 each hold just one device, so neither holds both
            // ends of the line.
            list.SelectDevices(new Point(50, 50), 100, 100);
            list.SelectDevices(new Point(150, 50), 100, 100);
            list.AddBufferedSelectionSet();
            Assert.False(line.Selected);
            Assert.Equal(new[] { list[b] }, list.GetSelectedDevices);

            list.ClearSelectionSet();
            // One band from x 50 to 250 holds a (80 to 120) and b (180 to 220), and thus the line
            // as well.
            list.SelectDevices(new Point(50, 50), 200, 100);
            list.AddBufferedSelectionSet();
            Assert.True(line.Selected);
            Assert.Equal(2, list.GetSelectedDevices.Count);

            // A zero-size band at a's middle acts as a click; with Control, the release at a
            // removes a from the selection.
            list.SelectDevices(list[a].MidPoint, 0, 0);
            list.ChangeSelectionState(100, 100, true);
            Assert.Equal(new[] { list[b] }, list.GetSelectedDevices);
        }

        [Fact]
        public void MulticastGroupsSplitAtRoutersAndJoinOverSwitches()
        {
            DevicesList list = NewList();
            int d1 = Add(list, 1, 100, 100), s1 = Add(list, 4, 200, 100), r = Add(list, 2, 300, 100);
            int s2 = Add(list, 4, 400, 100), d2 = Add(list, 1, 400, 200), d3 = Add(list, 1, 500, 100);
            Connect(list, d1, s1);
            // s1 reaches the router above its middle and s2 below it, so the two switch groups sit
            // on different gates.
            Connect(list, s1, r, 0, -10);
            Connect(list, s2, r, 0, 10);
            Connect(list, s2, d2);
            Connect(list, d3, s2);

            Assert.True(list.SetMulticastGroups());
            // Lines on each side of the router share one nonzero id, and the two sides differ.
            long side1 = list[d1].ConnectedToList[0].MulticastID, side2 = list[d2].ConnectedToList[0].MulticastID;
            Assert.NotEqual(0, side1);
            Assert.NotEqual(side1, side2);
            Assert.All(list[s1].ConnectedToList, c => Assert.Equal(side1, c.MulticastID));
            Assert.All(list[s2].ConnectedToList, c => Assert.Equal(side2, c.MulticastID));
        }

        [Fact]
        public void OnlyOneConnectedGraphCountsAsConnected()
        {
            DevicesList list = NewList();
            int a = Add(list, 1, 100, 100), s1 = Add(list, 4, 200, 100), s2 = Add(list, 4, 300, 100), b = Add(list, 1, 400, 100);
            Connect(list, a, s1);
            Connect(list, b, s2);
            // There are two islands, a–s1 and b–s2, until s1 and s2 are joined.
            Assert.False(list.checkConnectivity());
            Connect(list, s1, s2);
            Assert.True(list.checkConnectivity());
        }

        [Fact]
        public void TheMostCommonValueIsWrittenOnceAsTheDefaultAndTheOthersByName()
        {
            Func<uint[], string[]> write = values =>
            {
                // Router i gets _tempID i + 1, which names it knxnetrouter_ followed by that id in
                // the output.
                List<KNXIPnetRouter> routers = values.Select((v, i) => new KNXIPnetRouter { TPBufferSize = v, _tempID = (uint)i + 1 }).ToList();
                MemoryStream stream = new MemoryStream();
                // Disposing the writer flushes it before the stream is read.
                using (StreamWriter w = new StreamWriter(stream))
                    DevicesList.writeProp(routers, router => router.TPBufferSize, w, "buffersize", "");
                // Empty entries are removed, so a trailing newline yields no line.
                return Encoding.UTF8.GetString(stream.ToArray()).Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            };

            // 5 occurs twice, so it becomes the wildcard default, written last, and only router 3,
            // with 7, is named.
            Assert.Equal(new[] { "**.knxnetrouter_3.knxSide2.buffersize=7;", "**.knxnetrouter**.knxSide2.buffersize=5;" }, write(new uint[] { 5, 5, 7 }));
            // With no value repeated, no default line is written and every router is named.
            Assert.Equal(new[] { "**.knxnetrouter_1.knxSide2.buffersize=5;", "**.knxnetrouter_2.knxSide2.buffersize=6;" }, write(new uint[] { 5, 6 }));
        }

        [Fact]
        public void ASavedNetworkReadsBackWithItsDevicesLinesTablesAndSettings()
        {
            DevicesList list = NewList();
            int a = Add(list, 1, 100, 100), r = Add(list, 2, 300, 100), s = Add(list, 4, 300, 300);
            int b = Add(list, 1, 200, 400), n = Add(list, 3, 400, 400);
            Connect(list, a, r, 0, -10);
            Connect(list, s, r, 0, 10);
            Connect(list, b, s);
            Connect(list, n, s);
            KNXIPDevice deviceA = (KNXIPDevice)list[a];
            deviceA.GroupAddressTable.AddRange(new[] { "1/1/1", "1/1/2" });
            deviceA.BufferSize = 20;
            deviceA.ProcessingTime = 12.5f;
            deviceA.PackagesPerTime = 70;
            deviceA.MessageDistribution = false;
            KNXIPRouter router = (KNXIPRouter)list[r];
            router.GroupAddressTable.AddRange(new[] { "1/1/1", "1/2/1" });
            router.GroupAddressTable2.AddRange(new[] { "1/2/1", "1/3/1" });
            router.HighWatermark = 6;
            KNXIPnetRouter netRouter = (KNXIPnetRouter)list[n];
            netRouter.GroupAddressTable.Add("1/3/1");
            netRouter.TPBufferSize = 15;
            netRouter.KNXnetProcessingTime = 25.5f;
            netRouter.PromiscuousMode = false;

            // Written as SaveFiles writes the project, read as openProject reads it, on a system
            // that writes numbers with a decimal comma.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE formats 12.5 as "12,5", so the asserts below check that the files keep a
            // decimal point.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(folder);
                SettingsForm project = new SettingsForm();
                project.ProjectName = "net1";
                project.ProjectFolder = folder;
                Assert.True(list.checkConnectivity());
                using (StreamWriter w = new StreamWriter(folder + "\\net1.ned"))
                    list.writeToNED(w, project);
                XmlTextWriter xml = new XmlTextWriter(folder + "\\net1.xml", Encoding.Default);
                xml.WriteStartDocument();
                list.writeToXML(xml);
                xml.Close();
                using (StreamWriter w = new StreamWriter(folder + "\\omnetpp.ini"))
                    list.writeToINI(w, "25", project);
                using (StreamWriter w = new StreamWriter(folder + "\\mchost1.mrt"))
                    list.writeToMRT(w);

                DevicesList back = NewList();
                back.readNED(folder + "\\net1.ned");
                back.readXML(folder + "\\net1.xml");
                back.readINI(folder + "\\omnetpp.ini");
                string ini = File.ReadAllText(folder + "\\omnetpp.ini");
                Assert.Contains(".t_processingFlow=12.5ms;", ini);
                Assert.Contains(".knxnetprocessingtime=25.5ms;", ini);

                Func<Device, string> name = d => d.GetType().Name + "@" + d.Position;
                // Each device is described by kind, position and sorted neighbours, so the
                // comparison ignores list order.
                Func<DevicesList, string[]> shape = l => l.Select(d => name(d) + " " + string.Join(",",
                    d.ConnectedToList.Select(c => name(c.GetPairedDevice(d))).OrderBy(x => x))).OrderBy(x => x).ToArray();
                Assert.Equal(shape(list), shape(back));

                // a is found by its position, since the read list need not keep the original
                // order.
                KNXIPDevice backA = back.OfType<KNXIPDevice>().Single(d => d.Position == deviceA.Position);
                KNXIPDevice backB = back.OfType<KNXIPDevice>().Single(d => d != backA);
                KNXIPRouter backRouter = back.OfType<KNXIPRouter>().Single();
                KNXIPnetRouter backNetRouter = back.OfType<KNXIPnetRouter>().Single();
                Assert.EndsWith(".out1++", backRouter.ToStringNEDout(backA.ConnectedToList[0]));
                Assert.Equal(new[] { "1/1/1", "1/1/2" }, backA.GroupAddressTable);
                Assert.Empty(backB.GroupAddressTable);
                // The router's tables are compared sorted, so only their contents must survive.
                Assert.Equal(new[] { "1/1/1", "1/2/1" }, backRouter.GroupAddressTable.OrderBy(x => x));
                Assert.Equal(new[] { "1/2/1", "1/3/1" }, backRouter.GroupAddressTable2.OrderBy(x => x));
                Assert.Equal(new[] { "1/3/1" }, backNetRouter.GroupAddressTable);

                Assert.Equal(new object[] { 20, 12.5f, 70u, false }, new object[] { backA.BufferSize, backA.ProcessingTime, backA.PackagesPerTime, backA.MessageDistribution });
                // b was never edited, so its values are those of a new KNXIPDevice template.
                Assert.Equal(new object[] { 10, 10f, 50u, true }, new object[] { backB.BufferSize, backB.ProcessingTime, backB.PackagesPerTime, backB.MessageDistribution });
                Assert.Equal(6, backRouter.HighWatermark);
                Assert.Equal(new object[] { 15u, 25.5f, false }, new object[] { backNetRouter.TPBufferSize, backNetRouter.KNXnetProcessingTime, backNetRouter.PromiscuousMode });
            }
            finally
            {
                // The culture is restored even when an assert fails, so later tests keep the
                // thread's own.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnXmlFileWithoutItsListsAbortsTheImport()
        {
            string file = Path.GetTempFileName();
            // An empty config element lacks the lists that readXML needs, and the import is
            // expected to stop with this message.
            File.WriteAllText(file, "<config/>");
            Exception e = Assert.ThrowsAny<Exception>(() => NewList().readXML(file));
            Assert.Equal("Loading of XML File aborted", e.Message);
        }
    }
}
