using Xunit;
namespace Landetor.Tests { public class SmokeTest { [Fact] public void Builds() { Assert.True(true); } } }
