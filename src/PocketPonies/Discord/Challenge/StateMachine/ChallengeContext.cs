/*
 * Subclasses the shared challenge context without adding or overriding any members.
 */
namespace PocketPonies.Discord.Challenge.StateMachine
{
	public class ChallengeContext : PocketPonies.Challenge.StateMachine.ChallengeContext
	{
	}
}
