/*
 * Checks the import station as a whole: what loading creates with and without the ImportStation
 * right, and how selecting a folder sets the default folder and the import commands. It also
 * checks which state survives a shell close into a new Station, and how closing and reopening the
 * pending list's dock window affects the material commands. Each test builds and disposes its own
 * Station, so every check starts from a fresh shell and fresh settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI.Commands;
using FolderPart;
using MamClient2.EdiusAgent;
using TD.SandDock;
using Xunit;

namespace MamClient2.ImportStation.Tests
{
    public class StationTests
    {
        [Fact]
        public void LoadWithTheRightShowsTheStationAndItsParts()
        {
            using (Station station = new Station())
            {
                Assert.Equal("ImportStationID", station.Item.ID);
                LayoutView layout = station.Item.SmartParts.OfType<LayoutView>().Single();
                Assert.True(layout.Visible);
                // Seven smart parts in all, two of them the pending and applied material lists, in
                // that order.
                Assert.Equal(7, station.Item.SmartParts.Count());
                Assert.Equal(new[] { PartNames.ImportMats, PartNames.AppliedImportMats },
                    station.Item.SmartParts.OfType<MaterialListPart.MatListView>().Select(v => v.StringTag));
                Assert.Contains(station.Shell.Menu.Items.Cast<ToolStripItem>(), i => i.Text == Resources.Import);
                // A new station sets the operator to Resources.Me.
                Assert.Equal(Resources.Me, station.Item.State["DefaultOpUser"]);
            }
        }

        [Fact]
        public void LoadWithoutTheRightMakesNothing()
        {
            // Without the ImportStation right, no work item and no menu entries are created.
            using (Station station = new Station("Rights=CreateMaterial"))
            {
                Assert.Null(station.Item);
                Assert.Empty(station.Shell.Menu.Items.Cast<ToolStripItem>());
            }
        }

        [Fact]
        public void SelectingAFolderKeepsItAndAllowsImportOnlyWhereMaterialsMayBeCreated()
        {
            using (Station station = new Station())
            {
                FolderPartView folders = station.Item.SmartParts.OfType<FolderPartView>().Single();
                // The default settings allow creating materials only in folders 1 and 2, so folder
                // 3 is kept as the default but disables both import commands.
                folders.SelectFolder(3);
                Assert.Equal(3, station.Item.State["DefaultFolderId"]);
                Assert.Equal(CommandStatus.Disabled, station.Status("ImportFile"));
                Assert.Equal(CommandStatus.Disabled, station.Status("ImportTapelessFile"));
                folders.SelectFolder(2);
                Assert.Equal(2, station.Item.State["DefaultFolderId"]);
                Assert.Equal(CommandStatus.Enabled, station.Status("ImportFile"));
                Assert.Equal(CommandStatus.Enabled, station.Status("ImportTapelessFile"));
            }
        }

        [Fact]
        public void TheStateSavedWhenTheShellClosesIsLoadedByTheNextRun()
        {
            // The state folder sits outside the station's Dir so that it outlives the first
            // Station's Dispose, which deletes Dir.
            string state = "StateFolder=" + Path.Combine(Path.GetTempPath(), "state-" + Guid.NewGuid().ToString("N"));
            using (Station first = new Station(state))
            {
                first.Item.SmartParts.OfType<FolderPartView>().Single().SelectFolder(2);
                first.Item.State["DefaultOpUser"] = "someone";
                // The shell is closed explicitly, so that saving on close runs before Dispose.
                first.Shell.Close();
            }
            using (Station next = new Station(state))
            {
                Assert.Equal(2, next.Item.State["DefaultFolderId"]);
                // The folder is restored, but the operator is Resources.Me again instead of the
                // value set before closing.
                Assert.Equal(Resources.Me, next.Item.State["DefaultOpUser"]);
            }
            // Removed by hand, since neither Station deletes a folder outside its own Dir.
            Directory.Delete(state.Substring("StateFolder=".Length), true);
        }

        [Fact]
        public void ClosingThePendingListDisablesItsCommandsAndReopeningRecomputesThem()
        {
            using (Station station = new Station())
            {
                station.Item.SmartParts.OfType<FolderPartView>().Single().SelectFolder(3);
                // Feeds the agent one capture, begin and end, for a new file; DoEvents lets the
                // resulting material reach the pending list.
                station.Root.Items.AddNew<EdiusAgentService>().Listen(new StringReader("BeginCaptureFile " + station.File("a.mxf") + "\nEndCapture\n"));
                Application.DoEvents();
                // Selects the single pending material, so the material commands have a row to act
                // on.
                station.Select(station.Ids(PartNames.ImportMats).Single());
                // The pending list's dock window, found by its title.
                DockControl pending = station.Item.SmartParts.OfType<LayoutView>().Single().SandDockMgr.GetDockControls().Single(c => c.Text == PartNames.ImportMats);

                pending.Close();
                foreach (string command in new[] { "ApplyImportedFile", "ImportAttachments", "DeleteMaterial" })
                    Assert.Equal(CommandStatus.Disabled, station.Status(command));
                Assert.Equal(CommandStatus.Disabled, station.Status("ImportFile"));

                // DoEvents lets the reopened list settle before the commands are read; all five
                // then read Enabled, the two import commands included.
                pending.Open();
                Application.DoEvents();
                foreach (string command in new[] { "ImportFile", "ImportTapelessFile", "ApplyImportedFile", "ImportAttachments", "DeleteMaterial" })
                    Assert.Equal(CommandStatus.Enabled, station.Status(command));
            }
        }
    }
}
