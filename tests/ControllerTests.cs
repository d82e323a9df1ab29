using UnityEngine;
using Xunit;

/// <summary>
/// The raycast mover the fighters, enemies and items move with.
/// </summary>
public class ControllerTests
{
	/// <summary>
	/// Counts the collision messages a solid gets from what touches it.
	/// </summary>
	class Touched : MonoBehaviour
	{
		public int enters;
		public int exits;
		void APIOnCollisionEnter2D(CCollision2D aCollision) { enters++; }
		void APIOnCollisionExit2D(CCollision2D aCollision) { exits++; }
	}

	static Touched Solid(Vector2 aCenter, Vector2 aSize)
	{
		GameObject solid = Scenes.Node("Solid", null, typeof(BoxCollider2D));
		solid.transform.position = aCenter;
		solid.GetComponent<BoxCollider2D>().size = aSize;
		return solid.AddComponent<Touched>();
	}

	[Fact]
	public void AMoverLandsStopsAtWallsAndTellsWhatItTouches()
	{
		World.Boot(false);
		Touched floor = Solid(new Vector2(0, -1), new Vector2(20, 1));
		Touched wall = Solid(new Vector2(3, 1), new Vector2(1, 4));
		GameObject body = Scenes.Node("Body", null, typeof(BoxCollider2D));
		body.transform.position = new Vector3(0, 1, 0);
		CCharacterController2D mover = body.AddComponent<CCharacterController2D>();
		Engine.Step();

		// Falling far stops on the floor's top (y -0.5) with the box's half height above it.
		mover.Move(new Vector3(0, -5, 0));
		Assert.True(mover.isGrounded);
		Assert.Equal(0f, body.transform.position.y, 2);
		Assert.All(mover.GetCollisions(CCharacterController2D.Direction.BOTTOM), c => Assert.False(c.NULL));
		Assert.Equal(1, floor.enters);

		// Walking into the wall stops flush against it; the right rays report it, the left none.
		mover.Move(new Vector3(5, 0, 0));
		Assert.Equal(2f, body.transform.position.x, 2);
		Assert.Contains(mover.GetCollisions(CCharacterController2D.Direction.RIGHT), c => !c.NULL && c.gameObject == wall.gameObject);
		Assert.All(mover.GetCollisions(CCharacterController2D.Direction.LEFT), c => Assert.True(c.NULL));
		Assert.Equal(1, wall.enters);

		// Jumping off leaves both: each hears it once.
		mover.Move(new Vector3(-1, 2, 0));
		Assert.False(mover.isGrounded);
		Assert.Equal((1, 1), (floor.exits, wall.exits));
		Assert.Empty(Engine.errors);
	}
}
