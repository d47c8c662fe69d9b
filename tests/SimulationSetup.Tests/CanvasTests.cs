/*
 * Drives the main window's canvas end to end. Tools place devices, connection drags link them
 * within each kind's limits, and clicks, bands, keys and drags select, move, delete, copy and line
 * up devices. Positions follow from each symbol being 40 pixels square and placed with its middle
 * at the click.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SimulationSetup.Tests
{
    /// <summary>
    /// Placing, connecting, selecting, moving, deleting, copying and arranging on the canvas of
    /// the main window.
    /// </summary>
    public class CanvasTests : CanvasTest
    {
        [Fact]
        public void EachDeviceToolPlacesItsKindNumberedWithItsTemplate()
        {
            // A template value set before placing is expected on the new device.
            ws.PropertyWindow.StandardD.BufferSize = 33;

            Place("AddKNXIPDeviceButton", 100, 100);
            Place("AddKNXIPRouterButton", 200, 100);
            Place("AddKNXnetRouterButton", 300, 100);
            Place("AddSwitchButton", 400, 100);

            Assert.Equal(new[] { typeof(KNXIPDevice), typeof(KNXIPRouter), typeof(KNXIPnetRouter), typeof(Switch) },
                ws.AllDevices.Select(d => d.GetType()));
            Assert.Equal(new long[] { 1, 2, 3, 4 }, ws.AllDevices.Select(d => d.ID));
            // A click at (100, 100) puts the corner of the 40-pixel symbol at (80, 80).
            Assert.Equal(new Point(80, 80), ws.AllDevices[0].Position);
            Assert.Equal(33, ((KNXIPDevice)ws.AllDevices[0]).BufferSize);
        }

        [Fact]
        public void ARightClickOnTheCanvasOrTheToolbarDropsTheTool()
        {
            Pick("AddKNXIPDeviceButton");
            // The right release drops the tool, so the following click places nothing.
            Release(100, 100, MouseButtons.Right);
            Click(100, 100);

            Pick("AddSwitchButton");
            // A right click on the toolbar drops the tool as well.
            Raise(Toolbar, "OnMouseClick", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
            Click(200, 200);

            Assert.Empty(ws.AllDevices);
        }

        [Fact]
        public void ConnectionsFollowWhatEachKindTakes()
        {
            Device a = Place("AddKNXIPDeviceButton", 100, 100);
            Device router = Place("AddKNXIPRouterButton", 300, 100);
            Device b = Place("AddKNXIPDeviceButton", 300, 300);
            Device s = Place("AddSwitchButton", 500, 100);
            Device s2 = Place("AddSwitchButton", 500, 300);
            Device c = Place("AddKNXIPDeviceButton", 650, 100);

            Connect(new Point(100, 100), new Point(300, 88));   // gate I, the upper half
            Connect(new Point(300, 300), new Point(300, 92));   // gate I is taken
            Connect(new Point(300, 300), new Point(300, 112));  // gate II, the lower half
            Connect(new Point(500, 100), new Point(500, 300));
            Connect(new Point(500, 300), new Point(500, 100));  // the same two devices the other way round
            // Switch s takes this as its second line, since the reversed line above was refused.
            Connect(new Point(650, 100), new Point(500, 100));
            Connect(new Point(100, 100), new Point(500, 100));  // a KNX IP device takes one line

            Assert.Single(a.ConnectedToList);
            Assert.Single(b.ConnectedToList);
            Assert.Single(c.ConnectedToList);
            Assert.Single(s2.ConnectedToList);
            Assert.Equal(2, s.ConnectedToList.Count);
            Assert.Equal(2, router.ConnectedToList.Count);
            Assert.EndsWith(".out1++", router.ToStringNEDout(a.ConnectedToList[0]));
            Assert.EndsWith(".out2++", router.ToStringNEDout(b.ConnectedToList[0]));
        }

        [Fact]
        public void ClicksBandsAndCtrlASelectAndDraggingMoves()
        {
            Device a = Place("AddKNXIPDeviceButton", 100, 100);
            Device b = Place("AddKNXIPDeviceButton", 200, 100);
            Device c = Place("AddSwitchButton", 400, 300);
            Connect(new Point(200, 100), new Point(400, 300));

            Click(100, 100);
            Assert.Equal(new[] { a }, ws.AllDevices.GetSelectedDevices);
            Drag(50, 50, 250, 150);   // a plain band takes a, selected before it, too
            Assert.Equal(new[] { a, b }, ws.AllDevices.GetSelectedDevices);

            // A click on a device that is already selected leaves it as the only selection.
            Click(100, 100);
            Assert.Equal(new[] { a }, ws.AllDevices.GetSelectedDevices);

            Key(Keys.Control | Keys.A);
            Assert.Equal(3, ws.AllDevices.GetSelectedDevices.Count);
            Key(Keys.Escape);
            Assert.Empty(ws.AllDevices.GetSelectedDevices);

            // (300, 200) is the midpoint between b at (200, 100) and c at (400, 300), so the click
            // lands on their line.
            Click(300, 200);
            Assert.True(b.ConnectedToList[0].Selected);

            Click(100, 100);
            // a starts at (80, 80); the drag by (30, 10) in two steps leaves it at (110, 90) and
            // still the only selection.
            Drag(100, 100, 130, 110);
            Assert.Equal(new Point(110, 90), a.Position);
            Assert.Equal(new[] { a }, ws.AllDevices.GetSelectedDevices);

            // A middle drag by (10, 20) moves every device, selected or not: a goes to (120, 110),
            // and c goes from (380, 280) to (390, 300).
            Drag(600, 600, 610, 620, MouseButtons.Middle);
            Assert.Equal(new Point(120, 110), a.Position);
            Assert.Equal(new Point(390, 300), c.Position);
        }

        [Fact]
        public void DeleteTakesDevicesWithTheirLinesAndShiftDeleteOnlyTheLines()
        {
            Device s = Place("AddSwitchButton", 300, 300);
            Device a = Place("AddKNXIPDeviceButton", 100, 100);
            Device b = Place("AddKNXIPDeviceButton", 500, 100);
            Connect(new Point(100, 100), new Point(300, 300));
            Connect(new Point(500, 100), new Point(300, 300));

            Click(100, 100);
            // Deleting a also removes its line to s, leaving s with only b's line.
            Key(Keys.Delete);
            Assert.DoesNotContain(a, ws.AllDevices);
            Assert.Single(s.ConnectedToList);

            Click(300, 300);
            // Shift+Delete on s takes away its line, so b loses it too, but s stays.
            Key(Keys.Delete | Keys.Shift);
            Assert.Contains(s, ws.AllDevices);
            Assert.Empty(s.ConnectedToList);
            Assert.Empty(b.ConnectedToList);

            Connect(new Point(500, 100), new Point(300, 300));
            // (400, 200) is the midpoint of the line between b at (500, 100) and s at (300, 300),
            // and Delete then removes that line alone.
            Click(400, 200);
            Key(Keys.Delete);
            Assert.Equal(new[] { s, b }, ws.AllDevices);
            Assert.Empty(b.ConnectedToList);
        }

        [Fact]
        public void CopiesFollowTheMouseAndPasteWithOnlyTheLinesBetweenThem()
        {
            Device a = Place("AddKNXIPDeviceButton", 100, 100);
            Device router = Place("AddKNXIPRouterButton", 200, 100);
            Device b = Place("AddKNXIPDeviceButton", 200, 300);
            Connect(new Point(100, 100), new Point(200, 90));
            Connect(new Point(200, 300), new Point(200, 110));
            // The band from (50, 50) to (250, 150) takes a and the router but not b at y 300.
            Drag(50, 50, 250, 150);

            // This move sets the mouse point that Ctrl+C anchors the copies to.
            Move(400, 400);
            Key(Keys.Control | Keys.C);
            // This move drags the copies by (20, 10).
            Move(420, 410);
            Click(420, 410);

            // Only a and the router were copied. That gives 5 devices, with ids 4 and 5 joined
            // only by the line they had between them, and b keeps its single line.
            Assert.Equal(5, ws.AllDevices.Count);
            Device copyA = ws.AllDevices[3], copyRouter = ws.AllDevices[4];
            Assert.Equal(new long[] { 4, 5 }, new[] { copyA.ID, copyRouter.ID });
            Size offset = new Size(copyA.Position.X - a.Position.X, copyA.Position.Y - a.Position.Y);
            Assert.NotEqual(Size.Empty, offset);
            Assert.Equal(router.Position + offset, copyRouter.Position);
            Assert.Same(copyRouter, copyA.ConnectedToList.Single().GetPairedDevice(copyA));
            Assert.Single(copyRouter.ConnectedToList);
            Assert.EndsWith(".out1++", copyRouter.ToStringNEDout(copyA.ConnectedToList[0]));
            Assert.Single(b.ConnectedToList);

            Key(Keys.Control | Keys.A);
            Key(Keys.Control | Keys.C);
            // Escape leaves copy mode, so the click at (600, 600) adds nothing.
            Key(Keys.Escape);
            Click(600, 600);
            Assert.Equal(5, ws.AllDevices.Count);
        }

        [Fact]
        public void HAndVLineUpTheSelectionAndFSwapsARoutersGates()
        {
            Device a = Place("AddKNXIPDeviceButton", 100, 100);
            Device b = Place("AddKNXIPDeviceButton", 200, 160);
            Device router = Place("AddKNXIPRouterButton", 300, 121);
            Connect(new Point(100, 100), new Point(300, 110));
            Connect(new Point(200, 160), new Point(300, 130));

            Key(Keys.H);
            // H here leaves a at its y of 80.
            Assert.Equal(80, a.PositionY);

            Key(Keys.Control | Keys.A);
            Key(Keys.H);
            // The y positions 80, 140 and 101 average 107, the value every device takes.
            Assert.All(ws.AllDevices, d => Assert.Equal(107, d.PositionY));
            Key(Keys.V);
            // Likewise, the x positions 80, 180 and 280 average 180.
            Assert.All(ws.AllDevices, d => Assert.Equal(180, d.PositionX));

            // a joined the router at y 110, above its middle at 121, so it took gate 1, and b
            // joined at 130, so it took gate 2; F swaps them.
            Key(Keys.F);
            Assert.EndsWith(".out2++", router.ToStringNEDout(a.ConnectedToList[0]));
            Assert.EndsWith(".out1++", router.ToStringNEDout(b.ConnectedToList[0]));
        }
    }
}
