/*
 * Checks that remote files with a new path or a changed hash are picked out from the local list,
 * and that parsing can keep only the files of given modules.
 */
using SimpleJson;
using Xunit;

public class HotUpdateFileListTests
{
    const string Local = "{\"files\":[{\"path\":\"/base/a\",\"hash\":\"1\",\"modules\":[\"base\"]},{\"path\":\"/guitar/b\",\"hash\":\"2\",\"modules\":[\"guitar\"]}]}";
    /// <summary>
    /// Against Local, /base/a keeps hash 1, /guitar/b changes from 2 to 3, and /ukulele/c is new.
    /// </summary>
    const string Remote = "{\"files\":[{\"path\":\"/base/a\",\"hash\":\"1\",\"modules\":[\"base\"]},{\"path\":\"/guitar/b\",\"hash\":\"3\",\"modules\":[\"guitar\"]},{\"path\":\"/ukulele/c\",\"hash\":\"4\",\"modules\":[\"ukulele\"]}]}";

    [Fact]
    public void FindsTheNewAndTheChangedFilesOnly()
    {
        JsonArray changed = IOTools.FindNewOrUpdated(IOTools.ParseFiles(Local), IOTools.ParseFiles(Remote));
        Assert.Equal(2, changed.Count);
        Assert.Equal("/guitar/b", (string)changed[0]["path"]);
        Assert.Equal("/ukulele/c", (string)changed[1]["path"]);
    }

    [Fact]
    public void KeepsOnlyTheFilesOfTheGivenModules()
    {
        // /guitar/b's module is not listed, so only /base/a and /ukulele/c remain, in their remote
        // order.
        JsonArray files = IOTools.ParseFiles(Remote, new System.Collections.Generic.List<string> { "base", "ukulele" });
        Assert.Equal(2, files.Count);
        Assert.Equal("/ukulele/c", (string)files[1]["path"]);
    }
}
