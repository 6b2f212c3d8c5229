/*
 * Reply to an account registration, carrying the registered account's data.
 */
using ddNet.BaseLogic.Identity;
using ddNet.Logic.Base.ddNetApiCommands;

namespace ddNet.BaseLogic.ddNetApiCommands_v2.Replys
{
    public class RegisterAccountReply : EmptyApiReply
    {
        public ddNetAccountBase Account { get; set; }
    }
}
