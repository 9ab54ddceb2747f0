/*
 * Caches SpriteAtlas assets by name and answers Unity's late-binding atlas requests from that
 * cache. When a sprite needs an atlas that is not loaded yet, Unity raises
 * SpriteAtlasManager.atlasRequested, and the handler fetches the atlas through LoadSpriteAtlas and
 * passes it back. The handler is hooked up in OnCreate and removed in OnDispose, so requests are
 * served only while the singleton lives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

namespace Easy.Framework
{
    public class AtlasManager : Singleton<AtlasManager>
    {
        private Dictionary<string, SpriteAtlas> m_AtlasDict = new Dictionary<string, SpriteAtlas>();

        protected override void OnCreate()
        {
            base.OnCreate();
            SpriteAtlasManager.atlasRequested += SpriteAtlasManager_atlasRequested;
        }

        protected override void OnDispose()
        {
            SpriteAtlasManager.atlasRequested -= SpriteAtlasManager_atlasRequested;
        }

        /// <summary>
        /// A null atlas is never passed back, so Unity's request stays unanswered when loading
        /// fails.
        /// </summary>
        private void SpriteAtlasManager_atlasRequested(string tag, System.Action<SpriteAtlas> action)
        {
            var atlas = LoadSpriteAtlas(tag);
            if (atlas != null)
            {
                if (action != null)
                {
                    action(atlas);
                }
            }

        }

        /// <summary>
        /// Searches only atlases already cached, in dictionary order, and returns the first match.
        /// Nothing is loaded here, so this returns null until some atlas has been loaded.
        /// </summary>
        public Sprite LoadSprite(string spriteName)
        {
            Sprite sprite = null;
            foreach (var item in m_AtlasDict.Values)
            {
                sprite = item.GetSprite(spriteName);
                if (sprite != null)
                {
                    break;
                }
            }
            return sprite;
        }
        public Sprite LoadSprite(string atlasName,string spriteName)
        {
            if (m_AtlasDict.ContainsKey(atlasName))
            {
                return m_AtlasDict[atlasName].GetSprite(spriteName);
            }
            return null;
        }
        /// <summary>
        /// Each name is loaded once and later calls hit the cache. A failed load is not cached, so
        /// it is tried again on the next call.
        /// </summary>
        public SpriteAtlas LoadSpriteAtlas(string atlasName)
        {
            if (m_AtlasDict.ContainsKey(atlasName))
            {
                return m_AtlasDict[atlasName];
            }

            var atlas = Res.LoadSpriteAtlas(atlasName);
            if (atlas != null)
            {
                m_AtlasDict.Add(atlasName, atlas);
            }
            return atlas;
        }
    }
}
