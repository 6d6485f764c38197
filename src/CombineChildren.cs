using UnityEngine;
using System.Collections;


[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {	

	/// This script combines child meshes upon Start().
	/// The CombineChildren script should be attached to a parent object, which has
	/// child objects containing meshes. Each mesh must have a MeshFilter and 
	/// a Renderer attached. Each mesh's Transform can have any location/rotation/scale.
	/// Meshes are grouped by material; each group becomes one combined mesh.
	/// Notice: 
	/// - the script does /not/ combine dynamically. You have to call the script on Start().
	/// - when combining is done, the script deactivates all child renderers that were combined.
	///   With a single material the combined mesh is put on this GameObject,
	///   otherwise a child "Combined mesh" object is created per material.

	public bool generateTriangleStrips = true;
	
	/// <summary>
	/// Groups child meshes by material and builds one combined mesh per material. Combined children
	/// have their renderers switched off.
	/// </summary>
	void Start ()
	{
		// This also returns this object's own MeshFilter if it has one.
		Component[] filters  = GetComponentsInChildren (typeof(MeshFilter));
		Matrix4x4  myTransform = transform.worldToLocalMatrix;
		System.Collections.Hashtable materialToMesh =  new System.Collections.Hashtable();		
		
		for (int i=0;i<filters.Length;i++)
		{
			MeshFilter filter   = (MeshFilter)filters[i];
			Renderer curRenderer  = filters[i].GetComponent<Renderer>() ;
			MeshCombineUtility.MeshInstance instance =  new MeshCombineUtility.MeshInstance ();
			instance.mesh           = filter.sharedMesh;		
			// Children without an enabled renderer or a mesh are skipped and keep rendering as
			// they are.
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				// Puts each mesh into this object's local space, so the combined result lines up
				// when placed here or on an untransformed child.
				instance.transform      = myTransform * filter.transform.localToWorldMatrix;

                Material[] materials = curRenderer.sharedMaterials ;
				for (int m=0;m<materials.Length;m++) 
				{
					// Extra materials reuse the last submesh. For example, 3 materials on 2
					// submeshes map material 2 to submesh 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
					
					// The Hashtable is keyed by material, so children sharing a material are
					// merged into one list.
					ArrayList objects = (ArrayList)materialToMesh[materials[m]] ;
					if (objects != null)
					{
						objects.Add (instance);
					}
					else
					{					
						objects = new ArrayList ();
						objects.Add (instance);
						materialToMesh.Add (materials[m], objects);
					}	
				}
			
				curRenderer.enabled = false ;	
			}
		}		
		
		foreach (System.Collections.DictionaryEntry de in materialToMesh)
		{			
			ArrayList elements  = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));

			// With one material, the result goes straight onto this object and the loop ends.
			if (materialToMesh.Count == 1) {
				if ( GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				if (!GetComponent<MeshRenderer>())
					gameObject.AddComponent<MeshRenderer>();
				
				((MeshFilter)GetComponent(typeof(MeshFilter))).mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				GetComponent<Renderer>().material = (Material)de.Key;
				GetComponent<Renderer>().enabled = true;
				
				break;
			}

			// An identity local transform keeps the child's space equal to this object's, matching
			// the transform used above.
			GameObject go = new GameObject("Combined mesh"){transform ={parent = transform, localScale = Vector3.one, localRotation = Quaternion.identity, localPosition = Vector3.zero }};
			go.AddComponent(typeof(MeshFilter));
			go.AddComponent<MeshRenderer>();
			go.GetComponent<Renderer>().material = (Material)de.Key;
			((MeshFilter)go.GetComponent(typeof(MeshFilter))).mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
		}	
	}
 }
