using System;
using Autodesk.Revit.DB;

namespace ValroRia
{
    /// <summary>
    /// Collects the ids of added and changed ducts and family instances into App.changedIds; the
    /// next idle event hands them to Command_Distribuce.
    /// </summary>
    public class IxvelixUpdater : IUpdater
    {
        // Fixed, so that every instance made for the same add-in gives the same updater id.
        private static readonly Guid updaterGuid = new Guid("0d5b7f2e-6c1a-4f3b-9e8d-2a4c6b8e1f37");
        private readonly UpdaterId updaterId;

        public IxvelixUpdater(AddInId addInId)
        {
            updaterId = new UpdaterId(addInId, updaterGuid);
        }

        public void Execute(UpdaterData data)
        {
            App.changedIds.AddRange(data.GetAddedElementIds());
            App.changedIds.AddRange(data.GetModifiedElementIds());
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterId;
        }

        public string GetUpdaterName()
        {
            return "IxvelixUpdater";
        }

        public string GetAdditionalInformation()
        {
            return "Updates the Distribution of the ducts after their air terminals change.";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.MEPAccessoriesFittingsSegmentsWires;
        }
    }
}
