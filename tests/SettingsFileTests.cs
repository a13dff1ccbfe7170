/*
 * Saves a PortalSettingsFile to a temporary file, loads it back and checks what returns. The first
 * two tests cover progress reports through the static FileBase.CompressingProgressChanged event,
 * every public PortalSettings property with each action's fields, and the defaults of an empty
 * configuration. The last test checks how PortalFile.GetFileByType builds file names and paths
 * from a name mapping, the document ID and an action's target directory.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Xunit;

namespace cydavia.PortalClient.Tests
{
    public class SettingsFileTests
    {
        [Fact]
        public void SaveAndLoadReportTheirProgress()
        {
            PortalSettingsFile dat = new PortalSettingsFile();
            // Fifty configurations give Save and Load enough work to report more than one progress
            // step each, as the checks below expect.
            for (int i = 0; i < 50; i++)
            {
                PortalSettings settings = new PortalSettings();
                settings.Name = "Konfiguration " + i;
                dat.Settings.Add(settings);
            }
            List<int> progress = new List<int>();
            FileBase.CompressingProgressChangedDelegate handler = (total, current, percent) => progress.Add(percent);
            // The event is static, so the handler is removed again before any check can fail and
            // leave it attached for other tests.
            FileBase.CompressingProgressChanged += handler;
            string file = Path.GetTempFileName();
            dat.Save(file);
            // Reports up to here came from Save; the rest come from Load.
            int saved = progress.Count;
            PortalSettingsFile loaded = (PortalSettingsFile)PortalSettingsFile.Load(file);
            FileBase.CompressingProgressChanged -= handler;
            File.Delete(file);

            Assert.Equal(50, loaded.Settings.Count);
            // Save must report more than once and Load at least twice, and each must end at 100
            // percent.
            Assert.True(saved > 1 && progress.Count > saved + 1);
            Assert.Equal(100, progress[saved - 1]);
            Assert.Equal(100, progress[progress.Count - 1]);
        }

        [Fact]
        public void SettingsFileKeepsEverySettingAndAction()
        {
            // Registers the test provider, which the External action below names by its GUID.
            TestProvider.Register();
            PortalSettings settings = new PortalSettings();
            settings.Name = "Eingang";
            settings.ServerName = "127.0.0.1:8089";
            settings.PortalName = "4711";
            settings.User = "kunde";
            settings.Password = "geheim";
            settings.LogFile = "/tmp/eingang.log";
            settings.Interval = 120;
            settings.Enabled = settings.UseSSL = settings.DownloadEverything = settings.EnableLogging = true;
            settings.NeedPDF = settings.NeedTIFF = settings.NeedXML = settings.NeedCSV = settings.NeedSignature = settings.NeedSignatureCheck = true;
            settings.Target = PortalSettings.UploadTargetType.Sent;
            // One action per ActionType value, so an added action type is covered without changing
            // the test.
            foreach (FileAction.ActionType type in Enum.GetValues(typeof(FileAction.ActionType)))
            {
                FileAction action = new FileAction();
                action.Action = type;
                action.TargetDirectory = "/ziel/" + type;
                if (type == FileAction.ActionType.External)
                {
                    action.ProviderGUID = "{7E57-0001}";
                    action.ProviderSettings = "/ausgabe";
                }
                settings.Actions.Add(action);
            }
            PortalSettingsFile dat = new PortalSettingsFile();
            dat.Settings.Add(settings);
            // A configuration left at its defaults, checked at the end for Interval 360 and an
            // empty LogFile.
            dat.Settings.Add(new PortalSettings());
            string file = Path.GetTempFileName();

            dat.Save(file);
            PortalSettingsFile loaded = (PortalSettingsFile)PortalSettingsFile.Load(file);
            File.Delete(file);

            Assert.Equal(2, loaded.Settings.Count);
            PortalSettings back = loaded.GetSettingsByName("Eingang");
            // Compares every public property except Actions through reflection, so any property
            // that Save or Load loses makes this test fail.
            foreach (var property in typeof(PortalSettings).GetProperties())
                if (property.Name != "Actions")
                    Assert.Equal(property.GetValue(settings), property.GetValue(back));
            Assert.Equal(settings.Actions.Count, back.Actions.Count);
            for (int i = 0; i < settings.Actions.Count; i++)
            {
                Assert.Equal(settings.Actions[i].Action, back.Actions[i].Action);
                Assert.Equal(settings.Actions[i].ProviderGUID, back.Actions[i].ProviderGUID);
                Assert.Equal(settings.Actions[i].ProviderSettings, back.Actions[i].ProviderSettings);
                if (settings.Actions[i].Action != FileAction.ActionType.External)
                    Assert.Equal(settings.Actions[i].TargetDirectory, back.Actions[i].TargetDirectory);
            }
            Assert.Equal(360, loaded.Settings[1].Interval);
            Assert.Equal("", loaded.Settings[1].LogFile);
        }

        [Fact]
        public void GetFileByTypeFindsNamesAndPlaces()
        {
            PortalFile file = new PortalFile();
            file.ID = "4711";
            // Mapping lines are type=name; the pdf entry maps to 4711.pdf, the same name that the
            // ID and type would give.
            file.NameMapping.LoadFromString("att=Rechnung.zip\nxml=Rechnung.xml\npdf=4711.pdf");
            file.UseNameMapping = true;
            FileAction action = new FileAction();
            action.TargetDirectory = "/ziel";

            // mapped names, none where the document has no such file
            Assert.Equal("Rechnung.xml", file.GetFileByType("xml", action, false));
            Assert.Null(file.GetFileByType("csv", action, false));
            Assert.Null(file.GetFileByType("tif", action, true, false));
            // unmapped names come from ID and type and never equal a mapped name
            Assert.Equal("4711.xml", file.GetFileByType("xml", action, false, false));
            // Traced: ID 4711 and type pdf give 4711.pdf, which the mapping already uses, so the
            // unmapped name gets an underscore in front; for xml the mapped name is Rechnung.xml,
            // so 4711.xml needs no prefix.
            Assert.Equal("_4711.pdf", file.GetFileByType("pdf", action, false, false));
            // When only the name is asked for, no action is needed and null is accepted.
            Assert.Equal("4711.transxml", file.GetFileByType("transxml", null, false, false));
            file.UseNameMapping = false;
            // With the mapping off, the att type also takes its name from the ID and the type.
            Assert.Equal("4711.att", file.GetFileByType("att", action, false));
            // the full path is where the file lies now, else in the target directory
            Assert.Equal(Path.Combine("/ziel", "4711.att"), file.GetFileByType("att", action, true));
            // Once the document's file list holds a file of that type, the full path is where that
            // file lies now, not the target directory.
            file.Files.Add("/tmp/Rechnung/4711.xml");
            Assert.Equal("/tmp/Rechnung/4711.xml", file.GetFileByType("xml", action, true));
        }
    }
}
