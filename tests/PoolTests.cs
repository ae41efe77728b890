/*
 * Builds a test scene through TestScene and exercises the object pool and mesh combining directly.
 * The pool tests rely on one rule, repeated throughout: a copy counts as free while it is
 * inactive, so a caller claims it by activating it. Pool calls go through ObjectPooler.instance,
 * and the assertions check the identity, active state and placement of the copies it returns. The
 * mesh tests compare vertices in world space, so each combined mesh must land exactly where its
 * source meshes were. Every test ends with no logged errors, except the null-prefab case, which
 * expects exactly one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>ObjectPooler and CombineChildren.Combine.</summary>
public class PoolTests
{
	/// <summary>
	/// Activating the copy is what claims it; without this, the next GetPooledObject call would
	/// return the same copy again. This throws if the pool refuses and returns null.
	/// </summary>
	static GameObject Take(ObjectPooler pool, GameObject prefab)
	{
		GameObject copy = pool.GetPooledObject(prefab);
		copy.SetActive(true);
		return copy;
	}

	[Fact]
	public void NewGameReturnsEveryPooledObject()
	{
		ScenePlayer p = TestScene.Playing();
		p.Execute("wait 1");
		p.Execute("tap");
		Assert.NotEmpty(Object.FindObjectsOfType<Bullet>());
		Assert.NotEmpty(Object.FindObjectsOfType<BotEnemy>());

		// Starting a new game must hide every pooled bullet and bot spawned during the previous
		// run.
		p.Execute("press Play");
		Assert.Empty(Object.FindObjectsOfType<Bullet>());
		Assert.Empty(Object.FindObjectsOfType<BotEnemy>());
		Assert.Empty(TestScene.Errors);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PoolHandsOutItsFreeCopiesThenGrowsByOneOrRefuses(bool willGrow)
	{
		ScenePlayer p = TestScene.Build();
		ObjectPooler pool = ObjectPooler.instance;
		pool.willGrow = willGrow;
		GameObject prefab = p.scene.bulletPrefab;
		HashSet<GameObject> taken = new HashSet<GameObject>();
		// HashSet.Add returns false on a duplicate, so this loop proves that each of the
		// pooledAmount free copies is handed out only once.
		for (int i = 0; i < pool.pooledAmount; i++)
		{
			GameObject copy = pool.GetPooledObject(prefab);
			Assert.Equal("Bullet(Clone)", copy.name);
			Assert.False(copy.activeSelf);
			// handed out but left inactive: still free
			Assert.Same(copy, pool.GetPooledObject(prefab));
			copy.SetActive(true);
			Assert.True(taken.Add(copy));
		}

		// All pooledAmount copies are active at this point, so no free copy is left and the result
		// depends only on willGrow.
		GameObject extra = pool.GetPooledObject(prefab);
		if (willGrow)
		{
			Assert.DoesNotContain(extra, taken);
			Assert.False(extra.activeSelf);
			Assert.Same(extra, pool.GetPooledObject(prefab));
		}
		else
			Assert.Null(extra);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void UnlistedPrefabIsRegisteredAndNullIsRefused()
	{
		TestScene.Build();
		ObjectPooler pool = ObjectPooler.instance;
		GameObject crate = new GameObject("Crate");
		UnityHost.MarkAsPrefab(crate);

		// The crate is not yet in pooledObjects, so this call registers it and creates its first
		// copy.
		GameObject first = pool.GetPooledObject(crate);
		Assert.Equal("Crate(Clone)", first.name);
		Assert.False(first.activeSelf);
		Assert.Contains(crate, pool.pooledObjects);
		first.SetActive(true);
		GameObject second = pool.GetPooledObject(crate);
		Assert.NotSame(first, second);
		Assert.Same(second, pool.GetPooledObject(crate));
		// Two calls registered the crate only once.
		Assert.Equal(1, pool.pooledObjects.Count(x => x == crate));

		// A null prefab returns null and logs exactly one error, so Errors is compared to that
		// list instead of being empty.
		Assert.Null(pool.GetPooledObject(null));
		Assert.Equal(new[] { "TRYING TO SPAWN NULL OBJECT!" }, TestScene.Errors);
	}

	[Fact]
	public void PositionedFormPlacesBeforeItActivates()
	{
		ScenePlayer p = TestScene.Build();
		ObjectPooler pool = ObjectPooler.instance;
		Vector3 place = new Vector3(1.5f, 0.5f, 125f);

		// With the final true, the copy is activated only after it has been placed, so its
		// OnEnable reads the new position. Euler(0, 90, 0) turns forward onto Vector3.right.
		GameObject coin = pool.GetPooledObject(p.scene.coinPrefab, place, Quaternion.Euler(0, 90, 0), true);
		Assert.True(coin.activeSelf);
		Assert.Equal(place, coin.transform.position);
		Assert.True(Vector3.right == coin.transform.forward);
		// the coin's OnEnable starts its spin from its z: 125 gives half way
		Assert.Equal(0.5f, coin.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 3);

		// The first coin is now active, so a different copy is returned; without the flag it is
		// placed but left inactive.
		GameObject waiting = pool.GetPooledObject(p.scene.coinPrefab, Vector3.forward, Quaternion.identity);
		Assert.NotSame(coin, waiting);
		Assert.False(waiting.activeSelf);
		Assert.Equal(Vector3.forward, waiting.transform.position);
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void CleanUnusedObjectsDestroysTheFreeCopiesBeyondThePooledAmount()
	{
		ScenePlayer p = TestScene.Build();
		ObjectPooler pool = ObjectPooler.instance;
		// pooledAmount + 2 copies means the pool had to grow twice. Freeing index 0 and the last
		// index leaves one free copy inside the pooled amount and one beyond it.
		GameObject[] taken = Enumerable.Range(0, pool.pooledAmount + 2).Select(i => Take(pool, p.scene.bulletPrefab)).ToArray();
		taken[0].SetActive(false);
		taken[^1].SetActive(false);

		pool.CleanUnusedObjects();
		// Unity's == reports a destroyed object as null. Only the free copy beyond pooledAmount
		// was destroyed; taken[^2] is beyond the amount as well but still active.
		Assert.True(taken[^1] == null);
		Assert.True(taken[^2] != null);
		// With growth off, the kept free copy taken[0] is the only one left to hand out.
		pool.willGrow = false;
		Assert.Same(taken[0], Take(pool, p.scene.bulletPrefab));
		Assert.Null(pool.GetPooledObject(p.scene.bulletPrefab));
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void MassiveJumpLaysCoinsUnderItsArc()
	{
		ScenePlayer p = TestScene.Playing();
		p.Execute("swipe right");
		p.Frames(0.2f);
		Vector3 start = p.scene.player.transform.position;
		p.scene.player.GetComponent<PlayerMovement>().MassiveJump();

		// The forward speed is PlayerSpeed divided by fixedDeltaTime, and flight = -2·v0.y/g is
		// the time to return to the starting height under the negative gravity g.
		Vector3 v0 = new Vector3(0, PlayerMovement.JUMP_FORCE * 3, GameController.instance.PlayerSpeed / Time.fixedDeltaTime);
		float g = Physics.gravity.y, flight = -2 * v0.y / g;
		Transform[] coins = Object.FindObjectsOfType<Gold>().Select(x => x.transform.parent).Where(x => x.name == "TrajectoryCoin(Clone)").ToArray();
		Assert.True(coins.Length > 20, coins.Length.ToString());
		foreach (Transform coin in coins)
		{
			// Each coin's z gives its time along the arc, which must fall between 10% and 80% of
			// the flight. Its height must match the projectile formula minus 0.6.
			float t = (coin.position.z - start.z) / v0.z;
			Assert.InRange(t, 0.1f * flight, 0.8f * flight);
			Assert.Equal(1.5f, coin.position.x, 3);
			Assert.Equal(start.y + v0.y * t + g / 2 * t * t - 0.6f, coin.position.y, 2);
		}
		Assert.Empty(TestScene.Errors);
	}

	/// <summary>
	/// A unit square in the XY plane, made of two triangles over four vertices.
	/// </summary>
	static Mesh Quad()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { Vector3.zero, Vector3.right, Vector3.up, new Vector3(1, 1, 0) };
		mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
		return mesh;
	}

	/// <summary>
	/// Vertices are compared as Vector3.ToString strings, so differences below its printed
	/// precision do not count.
	/// </summary>
	static IEnumerable<string> World(Transform t, Mesh mesh)
	{
		return mesh.vertices.Select(v => t.localToWorldMatrix.MultiplyPoint(v).ToString());
	}

	[Fact]
	public void SceneDecorIsCombined()
	{
		// Decor is combined while the scene builds: its first two children are rocks whose own
		// renderers end up disabled, and two enabled combined meshes remain.
		Transform decor = TestScene.Build().Find<CombineChildren>("Decor").transform;
		MeshFilter[] combined = decor.GetComponentsInChildren<MeshFilter>().Where(f => f.GetComponent<Renderer>().enabled).ToArray();
		Assert.Equal(2, combined.Length);
		Assert.All(combined, f => Assert.Equal("Combined mesh", f.name));
		for (int i = 0; i < 2; i++)
		{
			Transform rock = decor.GetChild(i);
			Assert.False(rock.GetComponent<Renderer>().enabled);
			Assert.Contains(combined, f => World(f.transform, f.sharedMesh).SequenceEqual(World(rock, Quad())));
		}
		Assert.Empty(TestScene.Errors);
	}

	[Fact]
	public void CombineJoinsEnabledMeshesInTheObjectsSpace()
	{
		TestScene.Build();
		GameObject root = new GameObject("Rocks");
		root.transform.position = new Vector3(10, 1, 0);
		root.transform.rotation = Quaternion.Euler(0, 90, 0);
		Material material = new Material(Shader.Find("Standard"));
		Transform[] rocks = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject rock = new GameObject("Rock" + i);
			rock.transform.SetParent(root.transform);
			rock.transform.position = new Vector3(i * 3, 0, i);
			rock.transform.localScale = Vector3.one * (i + 1);
			rock.AddComponent<MeshFilter>().sharedMesh = Quad();
			rock.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
			rocks[i] = rock.transform;
		}
		// The third rock is disabled before combining, so it must be left out of the result.
		rocks[2].GetComponent<Renderer>().enabled = false;

		root.AddComponent<CombineChildren>().Combine();

		Assert.All(rocks, r => Assert.False(r.GetComponent<Renderer>().enabled));
		MeshFilter combined = root.GetComponentsInChildren<MeshFilter>().Single(f => f.GetComponent<Renderer>().enabled);
		Assert.Equal("Rocks", combined.name);
		// Only the first two rocks appear, in order, at their original world positions despite the
		// root's offset, rotation and per-rock scale.
		Assert.Equal(rocks.Take(2).SelectMany(r => World(r, Quad())), World(combined.transform, combined.sharedMesh));
		// The second quad's indices are shifted by 4, the first quad's vertex count: 0,2,1 becomes
		// 4,6,5.
		Assert.Equal(new[] { 0, 2, 1, 2, 3, 1, 4, 6, 5, 6, 7, 5 }, combined.sharedMesh.triangles);
		Assert.Empty(TestScene.Errors);
	}
}
