using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LaunchTests : StandInTest
    {
        [Fact]
        public void SupportWorks()
        {
            WriteFile("Assets/Resources/Foo.txt", "hello");
            Assert.Equal("hello", Resources.Load<TextAsset>("Foo").text);
        }
    }
}
