using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests
{
    [Fact]
    public void ClosedTrailCapturesWhatItEncloses()
    {
        World.Run(() =>
        {
            Player p = World.Play();
            Assert.Equal(9, p.score);
            World.Loop();
            Assert.Equal(21, p.score);
            Assert.Empty(p.tailGoList);
        }, 0);
    }
}
