/*
 * Three end-to-end checks of the app's start and of its panel stack, each driven through the App
 * harness and judged by files in the persistent folder, the top panel and the screen text. The
 * second start reuses the first run's persistent folder, so it sees the data the first start left
 * there.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartCopiesTheMinimalBundlesAndOpensTheInstrumentChoice()
    {
        using (App app = App.Started())
        {
            // A fresh start leaves the base prefab bundle and the __files.json list in the
            // persistent folder before the instrument choice shows.
            Assert.True(File.Exists(Path.Combine(app.Persistent, "base", "prefabs", "miraapplication")));
            Assert.True(File.Exists(Path.Combine(app.Persistent, "__files.json")));
            Assert.True(app.Mira.canvasManager.CheckTopPanel(MiraPanel.LoginPanel));
            Assert.Contains("LoginPanel/_content/_instruments/Guitar [button]", app.Screen());
        }
    }

    [Fact]
    public void SecondStartWithTheSameDataSkipsTheCopy()
    {
        string persistent;
        using (App first = App.Started())
        {
            persistent = first.Persistent;
        }
        string copied = Path.Combine(persistent, "base", "defaultimgs");
        // One copied file is removed between the starts. If the second start copied the bundles
        // again, the file would come back, so its absence after 10 seconds shows that the copy was
        // skipped.
        File.Delete(copied);
        using (App second = new App(persistent))
        {
            second.Do("wait 10");
            Assert.False(File.Exists(copied));
            Assert.True(second.Mira.canvasManager.CheckTopPanel(MiraPanel.LoginPanel));
        }
    }

    [Fact]
    public void PanelStackFreezesResumesAndClosesThePanelsBelow()
    {
        using (App app = App.SignedIn())
        {
            CanvasManager canvas = app.Mira.canvasManager;
            Assert.True(canvas.CheckTopPanel(MiraPanel.TopPanel));
            Panel top = canvas.mainViews.GetComponentInChildren<TopPanel>();
            canvas.PushPanel(MiraPanel.DailyQuestPanel);
            app.Do("wait 1");
            Assert.True(canvas.CheckTopPanel(MiraPanel.DailyQuestPanel));
            // While DailyQuestPanel is on top, the harness reports that TopPanel's Study button
            // takes no touch, so the panel below is frozen.
            Assert.Contains("Study takes no touch", app.Do("click TopPanel/Study"));

            canvas.PopPanel(MiraPanel.DailyQuestPanel);
            app.Do("wait 1");
            Assert.True(canvas.CheckTopPanel(MiraPanel.TopPanel));
            // Popping the upper panel gives TopPanel's CanvasGroup back its raycasts, so it takes
            // touches again.
            Assert.True(top.GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.DoesNotContain("DailyQuestPanel", app.Screen());

            canvas.PushPanel(MiraPanel.DailyQuestPanel);
            canvas.SwitchPanel(MiraPanel.TunerPanel);
            app.Do("wait 1");
            // SwitchPanel closes every panel below the new one. The TopPanel reference captured
            // earlier compares equal to null under Unity's overloaded equality once its object is
            // destroyed.
            Assert.True(top == null);
            Assert.True(canvas.CheckTopPanel(MiraPanel.TunerPanel));
            Assert.DoesNotContain("DailyQuestPanel", app.Screen());
        }
    }
}
