/*
 * Runs three example scenes through the host and checks them from the log and object state: a step
 * sequence advanced by taps, the test animals after a scene reload, and a dragged item's return to
 * its container.
 */
using UnityEngine;
using Xunit;

public class ExampleTests : GameTest
{
    [Fact]
    public void EachTapEndsTheCurrentStepAndTheLastTapCompletesTheSequenceOnce()
    {
        host.Start("stepexample");
        int completed = 0;
        UnityObjectHelper.FindObjectByType<GameStepManager>().onStepsCompleted += () => completed++;
        // There are only three steps, so one of the four taps has no step left to end, and
        // completed must still be 1.
        for (int i = 0; i < 4; i++) host.Tap(512, 230);

        Assert.Equal(new[] { "prepare step 0", "start step 0", "prepare step 1", "start step 1", "prepare step 2", "start step 2" },
            log.FindAll(l => l.Contains(" step ")).ConvertAll(l => l.Substring(5)));
        Assert.Equal(1, completed);
    }

    [Fact]
    public void TheTestAnimalsCloseByAreThoseOfTheSceneLoaded()
    {
        host.Start("testanimal");
        host.Wait(1);
        host.Execute("scene testanimal");
        host.Wait(1);
        // After the scene is loaded again by command, three animals near the origin must be found,
        // those of the new load only.
        Assert.Equal(3, TestAnimal.GetCloseTo(0f, 0f).Count);
    }

    [Fact]
    public void ADraggedItemGoesBackToItsContainerUnlessDroppedOnTheSphere()
    {
        host.Start("pagedswipeexample");
        Transform item = GameObject.Find("Item1").transform;
        Transform content = item.parent;
        Vector3 home = item.localPosition;

        // A tap takes the item out onto the table; dragged off and dropped beyond the table, it
        // goes home.
        host.Tap(358, 231);
        host.Wait(0.5f);
        // Out on the table, the item has no parent.
        Assert.Null(item.parent);
        // The drag ends at y 600, beyond the table, so the item returns to its container and its
        // old local position.
        host.Drag(518, 328, 512, 600, 0.5f);
        host.Wait(1.2f);
        Assert.Equal(content, item.parent);
        Assert.Equal(home, item.localPosition);
        Assert.DoesNotContain(log, l => l.StartsWith("Exception"));

        // Now straight from the container onto the sphere: it stays there.
        host.Drag(358, 231, 700, 400, 0.5f);
        host.Wait(1.2f);
        Assert.Null(item.parent);
        // Only x and z are compared, within one unit of (3, 13), where the sphere lies.
        Assert.True(Vector2.Distance(new Vector2(item.position.x, item.position.z), new Vector2(3f, 13f)) < 1f);
    }
}
