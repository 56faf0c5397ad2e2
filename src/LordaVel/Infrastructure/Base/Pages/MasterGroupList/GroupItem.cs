/*
 * Holds one group's id, name and description for the group list.
 */
using System;

namespace LordaVel.Infrastructure.Base.Pages.MasterGroupList;

public class GroupItem
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
}
