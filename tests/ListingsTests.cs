using System;
using System.Web.Services.Protocols;
using Xunit;
using Zap2itDataDirect;

public class ListingsTests : IDisposable
{
    private readonly ListingsService.ListingsService service = new ListingsService.ListingsService("listings.xml");

    private xtvdWebService Client(string password)
    {
        xtvdWebService client = new xtvdWebService("viewer", password);
        client.Url = service.Url;
        return client;
    }

    [Fact]
    public void DownloadGivesTheWindowsProgrammesAfterActivate()
    {
        xtvdWebService client = Client("secret");
        client.activate("PC", "K-1234");
        // The window runs from 18:00 to 19:00 UTC. The programmes expected inside it, and those
        // expected outside it, are set by the entries in listings.xml.
        string listings = (string)client.download("2026-12-14T18:00:00Z", "2026-12-14T19:00:00Z");
        Assert.Contains("News", listings);
        Assert.Contains("Weather", listings);
        Assert.DoesNotContain("Film", listings);
        Assert.DoesNotContain("Breakfast", listings);
        // These DateTime values have Kind Utc, so they go out as 2026-12-15T00:00:00Z and
        // 2026-12-16T00:00:00Z.
        IAsyncResult result = client.Begindownload(new DateTime(2026, 12, 15, 0, 0, 0, DateTimeKind.Utc), new DateTime(2026, 12, 16, 0, 0, 0, DateTimeKind.Utc), null, null);
        listings = (string)client.Enddownload(result);
        Assert.Contains("Breakfast", listings);
        Assert.DoesNotContain("News", listings);
    }

    [Fact]
    public void WrongPasswordKeyOrNoActivationFailWithTheServicesError()
    {
        // The service's fault text reaches the client as the SoapException's message. The third
        // case fails because nothing has activated an account on this test's service.
        Assert.Contains("password", Assert.Throws<SoapException>(() => Client("wrong").activate("PC", "K-1234")).Message);
        Assert.Contains("activation key", Assert.Throws<SoapException>(() => Client("secret").activate("PC", "K-0000")).Message);
        Assert.Contains("not activated", Assert.Throws<SoapException>(() => Client("secret").download("2026-12-14T18:00:00Z", "2026-12-14T19:00:00Z")).Message);
    }

    public void Dispose()
    {
        service.Dispose();
    }
}
