namespace Volo.Abp.Identity;

// A service under one of the module discovery's marker interface names, as the Identity module registers one.
public interface IIdentityUserAppService
{
}

/// <summary>
/// Gives the test host a concrete type to register for the interface.
/// </summary>
public class IdentityUserAppService : IIdentityUserAppService
{
}
