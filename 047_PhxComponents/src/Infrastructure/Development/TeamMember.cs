using System;

namespace Phx.Components.Infrastructure.Development;

/// <summary>
/// A member of the team (declared nowhere; written from the start page's reads): team features are
/// supported where the access rights grant <see cref="SecurityRights.TeamSystem"/>; the current
/// member is then the signed-in user.
/// </summary>
public sealed class TeamMember
{
    private TeamMember(string name)
    {
        this.Name = name;
    }

    public static bool IsSupported => AccessSecurity.IsRightGranted(SecurityRights.TeamSystem);

    public static TeamMember CurrentTeamMember => IsSupported ? new TeamMember(Environment.UserName) : null;

    public string Name { get; }
}
