/*
 * Names the kinds of SSH connection failure that an exception can report through its Error
 * property.
 */
namespace GartaTro.AssetType.Ssh.Exceptions
{
	public enum ConnectionError
	{
		AuthenticationFailed,
		ConnectionFailed,
		TimeOut,
		InvalidTarget
	}
}
