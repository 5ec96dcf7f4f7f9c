// Stand-in: the team server client of the net repository. The team repository server is a
// network service that is not here, so this client reaches no server: it is never online, and
// every command it is given is answered at once with an error telegram whose reason is
// ServerOffline (the answer RepositoryProvider gives for a repository it cannot reach).
using JetBrains.Annotations;

namespace Phx.Components.Data.Repository;

internal class NetRepositorySerializer : RepositorySerializerBase
{
    /// <summary>
    /// The authentification string would go with each command to the server.
    /// </summary>
    public NetRepositorySerializer(KnitRepositoryBase repository, string authentification) : base(repository)
    {
    }

    /// <summary>
    /// Names the server and port that later commands go to; there is no server to connect to.
    /// </summary>
    public void Init(string serverName, int port)
    {
    }

    /// <summary>
    /// Whether the server answers; there is no server here.
    /// </summary>
    public bool IsOnline => false;

    private void AnswerOffline(Telegram commandTelegram) =>
        FireResponseEvent(new Telegram(TelegramResponse.Error, commandTelegram.Label) { [ErrorParameter.Reason] = ErrorReason.ServerOffline.ToString() });

    public override void HandleCommandAddIndex([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandGetIndex([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandChangeIndex([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandRemoveIndex([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandAddElement([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandGetElementMetaData([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandGetElementContent([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandSetElementMetaData([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandSetElementContent([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandRemoveElement([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandGetRepositoryStatus([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandGetChange([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);

    public override void HandleCommandGetUpdate([NotNull] Telegram commandTelegram) => AnswerOffline(commandTelegram);
}
