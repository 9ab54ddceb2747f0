/*
 * Merges several skinned meshes into one SkinnedMeshRenderer with two submeshes: submesh 0 of each
 * source goes into the first, and the remaining submeshes into the second. Bones are remapped by
 * name onto transforms under the root bone. Each source's main texture is packed into an atlas,
 * with a second atlas for second materials. The UVs are then rescaled into the atlas rectangles
 * before the renderer's materials get the new textures. The bone, texture and UV lists are built
 * in the same source order and later indexed in parallel, so that order must be kept.
 */
using System.Collections.Generic;
using UnityEngine;
using Easy.Framework;

public class MeshTool
{
    /// <summary>
    /// Combines the skinned meshes below t into one renderer on t, with t as the root bone; the
    /// children's renderers are removed.
    /// </summary>
    public static void CombineSkinnedMesh(Transform t)
    {
        List<SkinnedMeshRenderer> children = new List<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer smr in t.GetComponentsInChildren<SkinnedMeshRenderer>())
        {
            // A renderer on t itself is not a source, so it is neither merged nor destroyed.
            if (smr.transform != t)
            {
                children.Add(smr);
            }
        }
        if (children.Count == 0)
        {
            return;
        }
        SkinnedMeshRenderer skinnedMeshRenderer = t.gameObject.AddComponentEx<SkinnedMeshRenderer>();
        // The first source's material is the one whose copy later receives the atlas texture.
        skinnedMeshRenderer.sharedMaterial = children[0].sharedMaterial;
        CombineSkinnedMesh(skinnedMeshRenderer, children.ToArray(), t);
        foreach (SkinnedMeshRenderer smr in children)
        {
            // Object.Destroy takes effect at the end of the frame, after the combined mesh is
            // built.
            Object.Destroy(smr);
        }
    }
    public static void CombineSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer, SkinnedMeshRenderer[] childSkinnedMeshRenderers, Transform rootBone)
    {
        // Without includeInactive, inactive transforms under the root are not candidates for bone
        // matching.
        Transform[] rootChildrens = rootBone.GetComponentsInChildren<Transform>();
        List<CombineInstance> combines = new List<CombineInstance>();
         List<CombineInstance> combines2 = new List<CombineInstance>();
        List<Transform> bones = new List<Transform>();
        List<Transform> bones2 = new List<Transform>();
        List<Texture2D> textures = new List<Texture2D>();
        List<Texture2D> textures2 = new List<Texture2D>();
        int w = 0;
        int h = 0;
        int count = 0;
        List<Vector2[]> texUVs = new List<Vector2[]>();
        List<Vector2[]> texUVs2 = new List<Vector2[]>();

        foreach (SkinnedMeshRenderer smr in childSkinnedMeshRenderers)
        {
            for (int i = 0; i < smr.sharedMesh.subMeshCount; i++)
            {

                CombineInstance combine = new CombineInstance { mesh = smr.sharedMesh, subMeshIndex = i };

                // A renderer with three submeshes adds one entry to combines and two to combines2.
                // Its mapped bone list goes once to bones and twice to bones2.
                if (i == 0)
                {
                    combines.Add(combine);
                    bones.AddRange(GetMeshBones(smr, rootChildrens));
                }
                else
                {
                    combines2.Add(combine);
                    bones2.AddRange(GetMeshBones(smr, rootChildrens));
                }
                
            }
            // count totals the UVs of each vertex copy and sizes newUV below.
            count += AssignUV(smr, texUVs, texUVs2);
            // rects[i] is used for texUVs[i] and rects2[i] for texUVs2[i], so every UV set gets a
            // texture: a material with no main texture renders white, and so does its packed
            // stand-in.
            Texture tex =  smr.sharedMaterial.mainTexture;
            if (tex == null)
            {
                tex = Texture2D.whiteTexture;
            }
            textures.Add(tex as Texture2D);
            // w and h sum every texture's size, so the atlas can hold all of them in a row or a
            // column. Two 256x256 textures give 512 each, which Get2Pow turns into 1024.
            w += tex.width;
            h += tex.height;
            if (smr.sharedMesh.subMeshCount > 1)
            {
                // Each renderer with more than one submesh contributes one texture, taken from its
                // second material. This matches the single skinUVList entry that AssignUV adds for
                // such a renderer.
                Texture tex2 = smr.sharedMaterials.Length > 1 ? smr.sharedMaterials[1].mainTexture : null;
                textures2.Add(tex2 != null ? tex2 as Texture2D : Texture2D.whiteTexture);
            }
        }
        //将Mesh信息整合
        CombineInstance[] finalCombines = new CombineInstance[]{FlatMesh(combines),FlatMesh(combines2)};
        // The second group's bones follow the first group's, in the same order as finalCombines.
        bones.AddRange(bones2);
        //将所有Mesh信息保存在SkinnedMeshRender中
        skinnedMeshRenderer.sharedMesh = new Mesh();
        // mergeSubMeshes false keeps the two flattened meshes as submeshes 0 and 1. useMatrices
        // false keeps vertices in each source's own space.
        skinnedMeshRenderer.sharedMesh.CombineMeshes(finalCombines, false, false);
        skinnedMeshRenderer.bones = bones.ToArray();
        skinnedMeshRenderer.rootBone = rootBone;
        //合并材质, 将材质合并至主材质的贴图
        Texture2D finalTexture1 = new Texture2D(Get2Pow(w), Get2Pow(h));
        // PackTextures returns one rectangle per texture, in input order, in 0..1 atlas
        // coordinates.
        Rect[] rects = finalTexture1.PackTextures(textures.ToArray(), 0);

        Texture2D finalTexture2 = null;
        Rect[] rects2 = null;
        if (textures2.Count > 0)
        {
            finalTexture2 = new Texture2D(Get2Pow(w), Get2Pow(h));
            rects2 = finalTexture2.PackTextures(textures2.ToArray(), 0);
        }
        
        
        //计算出新的uv点
        //主纹理
        Vector2[] newUV = new Vector2[count];
        int uvi = 0;
        for (int i = 0; i < texUVs.Count; i++)
        {
            foreach (Vector2 uv in texUVs[i])
            {
                newUV[uvi].x = Mathf.Lerp(rects[i].xMin, rects[i].xMax, uv.x);
                newUV[uvi].y = Mathf.Lerp(rects[i].yMin, rects[i].yMax, uv.y);
                uvi++;
            }
        }
        for (int i = 0; i < texUVs2.Count; i++)
        {
            foreach (Vector2 uv in texUVs2[i])
            {
                newUV[uvi].x = Mathf.Lerp(rects2[i].xMin, rects2[i].xMax, uv.x);
                newUV[uvi].y = Mathf.Lerp(rects2[i].yMin, rects2[i].yMax, uv.y);
                uvi++;
            }
        }
        
        
        
        skinnedMeshRenderer.sharedMesh.uv = newUV;

        // The material accessor gives this renderer its own material instance, so the source's
        // shared material is not altered.
        Material mat = skinnedMeshRenderer.material;
        //将mat的贴图替换为新的合并过的贴图
        if (finalTexture2 != null)
        {
            Material[] material = new Material[2];
            material[0] = mat;
            // The second material uses the same shader with its own texture and a name ending in
            // "_skin".
            material[1] = new Material(mat.shader);
            material[0].mainTexture = finalTexture1;
            material[1].mainTexture = finalTexture2;
            material[1].name = material[0].name + "_skin";
            skinnedMeshRenderer.materials = material;
        }
        else
        {
            mat.mainTexture = finalTexture1;
        }

    }

    /// <summary>
    /// Returns the smallest power of two above into, at most 1024. For example, 300 gives 512, 512
    /// gives 1024, 0 gives 2, and 5000 stops at 1024 after ten doublings.
    /// </summary>
    public static int Get2Pow(int into)
    {
        var result = 1;
        for (var i = 0; i < 10; i++)
        {
            result *= 2;
            if (result > into)
                break;
        }
        return result;
    }

    /// <summary>
    /// Each source bone is replaced by the first transform under the root with the same name. A
    /// bone with no match is dropped, so the list can be shorter than smr.bones.
    /// </summary>
    static List<Transform> GetMeshBones(SkinnedMeshRenderer smr, Transform[] rootChildrens)
    {
        List<Transform> bones = new List<Transform>();
        foreach (Transform bone in smr.bones)
        {
            foreach (Transform child in rootChildrens)
            {
                if (child.name == bone.name)
                {
                    bones.Add(child);
                    break;
                }
            }
        }
        return bones;
    }

    static int AssignUV(SkinnedMeshRenderer smr, List<Vector2[]> uvList,List<Vector2[]> skinUVList)
    {
        Vector2[] tex = smr.sharedMesh.uv;
        int subMeshCount = smr.sharedMesh.subMeshCount;
        // Every submesh's CombineInstance copies all of the mesh's vertices, so each copy gets the
        // whole UV array: submesh 0's copy goes to uvList, the other submeshes' copies to
        // skinUVList, one entry per renderer.
        uvList.Add(tex);
        if (subMeshCount > 1)//如果是皮肤，则分开
        {
            // For 3 submeshes and 100 UVs, uvList gets the 100, skinUVList gets 200, and the
            // return value is 300.
            List<Vector2> v3s = new List<Vector2>();
            for (int i = 1; i < subMeshCount; i++)
            {
                v3s.AddRange(tex);
            }
            skinUVList.Add(v3s.ToArray());
        }
        // One UV for each vertex copy.
        return tex.Length * subMeshCount;
    }

    /// <summary>
    /// Merges a group into one mesh with a single submesh and wraps it as a CombineInstance for the
    /// final combine; useMatrices false leaves vertices untransformed.
    /// </summary>
    static CombineInstance FlatMesh(List<CombineInstance> cis)
    {
        //创建用以合并但没有索引信息的Mesh
        Mesh m = new Mesh();
        m.CombineMeshes(cis.ToArray(), true, false);
        return new CombineInstance {mesh = m, subMeshIndex = 0};
    }
}
