/*
 * Registers Rengar's bodies, masters and survivor definitions with the game's content loading.
 * Initialize subscribes to the provider collection event, whose handler hands this object to the
 * ContentManager. LoadStaticContentAsync then fills the held ContentPack from Rengar's lists, and
 * GenerateContentPackAsync copies it into the output. Initialize has to run before providers are
 * collected, or this provider is never added.
 */
using RoR2.Stats;
using RoR2;
using R2API.Utils;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RoR2.ContentManagement;
using RoR2.ExpansionManagement;

namespace Rengar
{
    internal class ContentPacks : IContentPackProvider
    {
        public string identifier => Rengar.MODUID;

        internal ContentPack contentPack = new ContentPack();

        public void Initialize()
        {
            ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;
        }

        private void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            addContentPackProvider(this);
        }

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            contentPack.identifier = identifier;
            // ToArray copies the lists at load time, so entries added to them afterwards are not
            // included.
            contentPack.bodyPrefabs.Add(Rengar.bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(Rengar.masterPrefabs.ToArray());
            contentPack.survivorDefs.Add(Rengar.survivorDefs.ToArray());
            args.ReportProgress(1f);
            yield break;
        }
        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }
        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            args.ReportProgress(1f);
            yield break;
        }
    }
}
