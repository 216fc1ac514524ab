using System.Collections.Generic;
using SelsaTia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelsaTia.Tests
{
    public class OperateTests
    {
        public OperateTests()
        {
            Operate.CreateFileR();
        }

        [Fact]
        public void Sata()
        {
            int value = -1;
            Assert.True(Operate.SetSata(1));
            Assert.True(Operate.GetSata(ref value));
            Assert.Equal(1, value);
        }
    }
}
