// Stand-in for the NativeShare plug-in: there is no share sheet here, so Share() prints what it
// was given.
using System;

public class NativeShare
{
    string text, title;

    public NativeShare SetText(string text) { this.text = text; return this; }
    public NativeShare SetTitle(string title) { this.title = title; return this; }
    public void Share() => Console.WriteLine("[Share] " + title + ": " + text);
}
