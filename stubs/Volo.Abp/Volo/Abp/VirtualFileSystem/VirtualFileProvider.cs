// Stand-in for the ABP Framework, not the framework: a file is looked up in the file sets in the order they were added.
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;

namespace Volo.Abp.VirtualFileSystem;

public class VirtualFileProvider : IVirtualFileProvider
{
    private readonly CompositeFileProvider _fileProvider;

    public VirtualFileProvider(IOptions<AbpVirtualFileSystemOptions> options)
    {
        _fileProvider = new CompositeFileProvider(options.Value.FileSets);
    }

    public IFileInfo GetFileInfo(string subpath) => _fileProvider.GetFileInfo(subpath);

    public IDirectoryContents GetDirectoryContents(string subpath) => _fileProvider.GetDirectoryContents(subpath);

    public IChangeToken Watch(string filter) => _fileProvider.Watch(filter);
}
