using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
namespace Common.Plugin.Platform
{
    using global::Common.Plugin.Platform.Common;
    #region Plugin Factory Definnition
    public class PluginFactory : IComposition<IApplicationPlugin>
    {
        private CompositionContainer container;
        private string extensionsPath;

        /// <summary>
        /// MEF fills this during ComposeParts; recomposition is allowed, so the catalogs can change
        /// the set later.
        /// </summary>
        [ImportMany(AllowRecomposition=true)]
        public IEnumerable<IApplicationPlugin> ComposedItems { get; set; }
        public PluginFactory(string extensionsPath)
        {
            this.extensionsPath = extensionsPath;
            // Turns on shadow copying for the whole current AppDomain, not just for plugin
            // assemblies.
            AppDomain.CurrentDomain.SetShadowCopyFiles();//MEF does not support assembly shadow copying so a workaround is to have the app copy to some shadow host paths prior to the load
        }
        public void Compose()
        {
            //We'll explicitly compose everything in the current directory and search for plugins in subdirectories
            AggregateCatalog catalog = new AggregateCatalog();
            // Assemblies directly in the root folder are loaded as well as those one level down;
            // deeper subfolders are not searched.
            catalog.Catalogs.Add(new DirectoryCatalog(extensionsPath));

            //Each subfolder is considered a new plugin to search for
            Directory.GetDirectories(extensionsPath).ToList().ForEach(path => catalog.Catalogs.Add(new DirectoryCatalog(path)));
            // Every call builds a new container without disposing the previous one; Decompose
            // releases only the latest.
            container = new CompositionContainer(catalog);
            container.ComposeParts(this);//Compose and resolve dependencies
        }
        public void Decompose()
        {
            if (container != null)
            {
                // The catalog is disposed explicitly because disposing the container does not
                // dispose a catalog it was given.
                container.Catalog.Dispose();
                container.Dispose();
                container = null;
            }
        }
    }
    #endregion
}
