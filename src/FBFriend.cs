/*
 * A friend's profile with invite and install state: whether they installed, when they were last
 * invited, and which bounties were collected.
 */
using System;

public class FBFriend
{
	public string ID { get; set; }
	public string Name { get; set; }
	public string FirstName { get; set; }
	public string LastName { get; set; }
	public string Gender { get; set; }
	public bool Installed { get; set; }
	public DateTime? LastInvite { get; set; }
	public string InstallBounty { get; set; }
	public bool CollectedInviteBounty { get; set; }
	public bool CollectedInstallBounty { get; set; }
}
