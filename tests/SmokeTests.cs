using System;
using Xunit;
using DRAVARIXPluginIF;
using PluginForSMTP;

public class SmokeTests
{
    [Fact]
    public void Name()
    {
        IDRAVARIXPlugin p = new COTSMTPPlugin();
        Assert.Equal("SMTP mail", p.Name);
    }
}
