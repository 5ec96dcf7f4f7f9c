using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData
{
    /// <summary>
    /// Der TransactionManager ist so konzipiert, dass er mit Hilfe der ihm bei
    /// der Konstruktion zu übergebenden IState-Referenz versucht, diesen via
    /// des Identifikations-Mechanismus von IState zu finden. Da das explizite
    /// Belegen wegen des Lade/Clone-Ablaufs nicht in jedem Fall möglich ist,
    /// wird der TransactionManager mittels dieser abkürzenden Klasse via
    /// DependencyInjectionFactory zur Verfügung gestellt.
    /// </summary>
    internal static class TransactionManagerAccess
    {
        /// <summary>
        /// This is set once in the static constructor and never reassigned, so every caller shares
        /// the same manager.
        /// </summary>
        private static readonly ITransactionManager instance;

        #region Properties

        [CanBeNull]
        public static ITransactionManager Instance
        {
            get
            {
                // While a pattern is being loaded or cloned, callers get null instead of the
                // shared manager. Callers must therefore handle null, as the CanBeNull attribute
                // states.
                if (IoStatus.IsLoadingOrCloningActive)
                    return default(ITransactionManager);

                return instance;
            }
        }

        #endregion

        #region Constructors

        static TransactionManagerAccess()
        {
            // This runs the first time any member of this class is used, so the container must
            // already have an ITransactionManager registered by then.
            instance = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        }

        #endregion
    }
}
