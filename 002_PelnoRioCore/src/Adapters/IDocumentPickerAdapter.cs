/*
 * Declares asynchronous ways to get local documents from the user: picking one file, one image,
 * taking a new photo, or picking several files, each result being ILocalDocumentModel values.
 */
using MvvmCross;
using PelnoRio.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelnoRio.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IDocumentPickerAdapter
    {
        Task<ILocalDocumentModel> PickDocumentAsync();
        Task<ILocalDocumentModel> PickImageAsync();
        Task<ILocalDocumentModel> TakePhotoAsync();
        Task<IList<ILocalDocumentModel>> PickDocumentsAsync();
    }
}
