namespace EldaTia.App.Core.Models
{
    /// <summary>
    /// RECLUTAMENTO_STATO codes the documents screen checks: a recruitment not yet sent keeps
    /// "NOT_SYNCED" (RecruitmentsViewModel), a sent one gets "A" (SyncAllData.SetRecruitmentSynced).
    /// </summary>
    public static class Code_RecruitmentState
    {
        public const string READY_TO_BE_PUSHED = "NOT_SYNCED";
        public const string PUSHED = "A";
    }
}
