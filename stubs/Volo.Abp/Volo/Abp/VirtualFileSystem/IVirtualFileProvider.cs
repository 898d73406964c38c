// Stand-in for the ABP Framework, not the framework: one file provider over the files of all file sets.
using Microsoft.Extensions.FileProviders;

namespace Volo.Abp.VirtualFileSystem;

public interface IVirtualFileProvider : IFileProvider
{
}
