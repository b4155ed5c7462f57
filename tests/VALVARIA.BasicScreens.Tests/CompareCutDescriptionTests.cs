namespace VALVARIA.BasicScreens.Tests
{
    public class PlaceholderTests
    {
        [Fact]
        public void Runs()
        {
        }
    }
}
