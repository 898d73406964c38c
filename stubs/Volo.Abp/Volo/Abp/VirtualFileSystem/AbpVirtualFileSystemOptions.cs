// Stand-in for the ABP Framework, not the framework: the file sets of the virtual file system.
using System.Collections.Generic;
using Microsoft.Extensions.FileProviders;

namespace Volo.Abp.VirtualFileSystem;

public class AbpVirtualFileSystemOptions
{
    public VirtualFileSetList FileSets { get; } = new();
}

public class VirtualFileSetList : List<IFileProvider>
{
    // Serves the files embedded in TModule's assembly (GenerateEmbeddedFilesManifest) by their path in its project.
    public void AddEmbedded<TModule>()
    {
        Add(new ManifestEmbeddedFileProvider(typeof(TModule).Assembly));
    }
}
