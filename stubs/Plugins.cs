// Stand-ins for plug-ins that the game's scripts import. DG.Tweening and com.ootii.Messages are
// only imported, so each is an empty namespace. NativeShare stands in for the phone's share sheet:
// Share prints the file, or that it is missing, and the text that it would share.
using System;
using System.IO;

namespace DG.Tweening
{
    internal static class Namespace
    {
    }
}

namespace com.ootii.Messages
{
    internal static class Namespace
    {
    }
}

public class NativeShare
{
    string file;
    string text;

    public NativeShare AddFile(string filePath)
    {
        file = filePath;
        return this;
    }

    public NativeShare SetText(string value)
    {
        text = value;
        return this;
    }

    public void Share()
    {
        Console.WriteLine("share: " + (File.Exists(file) ? file : "missing " + file) + " | " + text);
    }
}
