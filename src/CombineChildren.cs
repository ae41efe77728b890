using System.Collections;
using UnityEngine;

/// <summary>
///  This is a simple script that Combines the meshes of
///  all of the children assigned to a Game Object
///  so they can be drawn without drawing calls
/// </summary>
[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {

	/// This option lets you create Triangle Strips
	/// instead of just triangle. Generally using this option will
	/// decrease the number of vertices your mesh has
	public bool generateTriangleStrips = true;

	public void Combine () {
		// GetComponentsInChildren also returns this object's own MeshFilter, so its current mesh
		// is folded in too.
		Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
		
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		Hashtable materialToMesh = new Hashtable();
		
		for (int i=0;i<filters.Length;i++) {
			MeshFilter filter = (MeshFilter)filters[i];
			Renderer curRenderer = filters[i].GetComponent<Renderer>();
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;

			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				// Converts each child's world matrix into this object's local space, so the
				// combined mesh, placed under this object, keeps every child where it was in the
				// world.
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++)
				{
					// Clamps to the last submesh when a renderer has more materials than the mesh
					// has submeshes; with 3 materials and 2 submeshes, material 2 reuses submesh
					// 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
				
					ArrayList objects = (ArrayList)materialToMesh[materials[m]];
					if (objects != null) 
					{
						objects.Add(instance);
					}
					else
					{
						objects = new ArrayList ();
						objects.Add(instance);
						materialToMesh.Add(materials[m], objects);
					}
				}
					
				// Only renderers that fed the combine are hidden, so their geometry isn't drawn
				// twice next to the combined mesh.
				curRenderer.enabled = false;
			}
		}
		
		foreach (DictionaryEntry de in materialToMesh)
		{
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
			
			// We have a maximum of one material, so just attach the mesh to our own game object
			if (materialToMesh.Count == 1)
			{
				// Make sure we have a mesh filter & renderer
				if (GetComponent(typeof(MeshFilter)) == null)
				{
					gameObject.AddComponent(typeof(MeshFilter));
				}
				if (!(GetComponent("MeshRenderer") as MeshRenderer))
				{
					gameObject.AddComponent<MeshRenderer>();
				}
				
				MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
				// Overwrites whatever mesh this object's filter already had.
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				GetComponent<Renderer>().material = (Material)de.Key;
                GetComponent<Renderer>().enabled = true;
            }
			// We have multiple materials to take care of, build one mesh / gameobject for each material
			// and parent it to this object
			else
			{
                // Each call creates new children, so running Combine twice stacks another set of
                // combined meshes.
                GameObject go = new GameObject("Combined mesh");
                go.transform.parent = transform;
                go.transform.localScale = Vector3.one;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localPosition = Vector3.zero;
                go.AddComponent(typeof(MeshFilter));
                MeshRenderer newMeshRenderer = go.AddComponent<MeshRenderer>();
                // Combined children never cast or receive shadows and ignore light and reflection
                // probes, whatever the source renderers used.
                newMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                newMeshRenderer.receiveShadows = false;
                newMeshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
                newMeshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
                go.GetComponent<Renderer>().material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
	}
}
