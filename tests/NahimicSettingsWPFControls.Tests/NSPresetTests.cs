/*
 * Checks how an NSPreset works on disk, each test in a fresh temporary directory. A new preset
 * writes its file with an empty settings document and takes its Name from the file name without
 * the extension. After a change of Name, RenameFile moves the file. Where a file of the new name
 * already exists, the preset points to that file instead and leaves both files as they were.
 */
using System;
using System.IO;
using NahimicSettingsWPFControls;
using Xunit;

public class NSPresetTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own directory; it also calls
    /// Dispose after each test, which deletes that directory and everything in it.
    /// </summary>
    readonly string directory = Directory.CreateTempSubdirectory().FullName;

    public void Dispose()
    {
        Directory.Delete(directory, true);
    }

    [Fact]
    public void NewPresetMakesItsFileWithTheEmptySettingsDocument()
    {
        NSPreset preset = new NSPreset(Path.Combine(directory, "Movie.nsx"));

        Assert.Equal("Movie", preset.Name);
        Assert.Equal("<?xml version=\"1.0\" ?><nhBriveriaU7Settings><Settings></Settings></nhBriveriaU7Settings>\n",
            File.ReadAllText(preset.FileName));
    }

    [Fact]
    public void RenameFileMovesTheFileToItsNewName()
    {
        NSPreset preset = new NSPreset(Path.Combine(directory, "Movie.nsx"));
        preset.Name = "Music";
        preset.RenameFile();

        Assert.Equal(directory + "/Music.nsx", preset.FileName);
        Assert.True(File.Exists(preset.FileName));
        Assert.False(File.Exists(Path.Combine(directory, "Movie.nsx")));
    }

    [Fact]
    public void RenameFileOntoAnExistingFileTakesThatFileOver()
    {
        File.WriteAllText(Path.Combine(directory, "Music.nsx"), "music");
        NSPreset preset = new NSPreset(Path.Combine(directory, "Movie.nsx"));
        preset.Name = "Music";
        preset.RenameFile();

        // The file written before the preset keeps its text, and the preset's own Movie.nsx is not
        // deleted.
        Assert.Equal(directory + "/Music.nsx", preset.FileName);
        Assert.Equal("music", File.ReadAllText(preset.FileName));
        Assert.True(File.Exists(Path.Combine(directory, "Movie.nsx")));
    }
}
