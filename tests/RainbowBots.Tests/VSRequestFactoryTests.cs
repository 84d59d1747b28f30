/*
 * Checks VSRequestFactory's URLs: query values are form-encoded (space to +, & = /
 * percent-escaped), a host with no port gives no port, and useSSL with 8080 gives https with the
 * port.
 */
using System.Collections.Generic;
using Xunit;

public class VSRequestFactoryTests : GameTest
{
	[Fact]
	public void BuildRequestEscapesParametersAndLeavesPort80Out()
	{
		VSRequestFactory factory = new VSRequestFactory("vs.example.com");
		var parameters = new Dictionary<string, string> { { "name", "Hot Bot&co" }, { "q", "a=b/c" } };

		Assert.Equal("http://vs.example.com/users?name=Hot+Bot%26co&q=a%3db%2fc", factory.BuildRequest("/users", parameters));

		factory = new VSRequestFactory("127.0.0.1", 8080) { useSSL = true };
		Assert.Equal("https://127.0.0.1:8080/games", factory.BuildRequest("/games", new Dictionary<string, string>()));
	}
}
