/*
 * Wraps a browser JavaScript module in typed async C# methods for DOM changes, drag-and-drop,
 * resizing, notifications, clipboard, idle timing, file download and a Quill editor. The module is
 * imported once, the first time any method needs it, and that single import is shared by every
 * call on the instance. Each method awaits the shared import, then calls one exported JavaScript
 * function by name, passing its arguments in the order that function takes them. Disposing the
 * instance releases the module only if it was ever imported.
 */
using Pelremex.Entities.Basic;
using Pelremex.Entities.Basic.UI;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

namespace Pelremex.JSInterop.Base
{
    /// <summary>
    /// The injected runtime is used only inside the lazy import factory.
    /// </summary>
    public class PelremexJSInterop(IJSRuntime jsRuntime) : IAsyncDisposable
    {
        /// <summary>
        /// Lazy defers the import until a method first reads Value. Its default thread-safe mode
        /// runs the factory at most once, so concurrent first calls await the same Task. A failed
        /// import stays cached as a faulted Task, so every later call rethrows that error.
        /// </summary>
        private readonly Lazy<Task<IJSObjectReference>> moduleTask = new(()
            => jsRuntime.InvokeAsync<IJSObjectReference>("import", "/_content/Pelremex.JSInterop.Base/js/pelremexJSInterop.min.js").AsTask());

        public async ValueTask RemoveAllOcurrencesSelectorID(string selector)
        {
            // Every wrapper starts with this await, so any call may be the first and can trigger
            // the import.
            IJSObjectReference module = await moduleTask.Value;
            // The JavaScript result is read as dynamic and discarded; only completion or an
            // exception reaches the caller.
            await module.InvokeAsync<dynamic>("RemoveAllOcurrencesSelectorID", selector);
        }

        public async ValueTask AddIdByClase(string itemClass, string newId)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<dynamic>("AddIdByClase", itemClass, newId);
        }

        /// <summary>
        /// Returns the same shared module reference that DisposeAsync releases, so a caller that
        /// disposes it breaks every other method on this instance.
        /// </summary>
        public async ValueTask<IJSObjectReference> GetModule() => await moduleTask.Value;

        public async ValueTask SetClassBySelector(string selector, string newClass)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<string>("SetClassBySelector", selector, newClass);
        }

        public async ValueTask<IJSObjectReference> GetPasteFunctionReference(InputFile inputFile, ElementReference dropZone)
        {
            IJSObjectReference module = await moduleTask.Value;
            // The JavaScript function returns an object reference. This class does not track it,
            // so the caller is responsible for disposing it.
            return await module.InvokeAsync<IJSObjectReference>("OnPaste", dropZone, inputFile.Element);
        }

        public async ValueTask RestoreTranslateByClassName(string className)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<dynamic>("RestoreTranslateByClassName", className);
        }

        public async ValueTask DragAndDropConfirm(string className)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<dynamic>("DragAndDropConfirm", className);
        }

        public async ValueTask FocusElement(string selector)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<dynamic>("FocusElement", selector);
        }

        public async ValueTask<int> CountElementExistToHTML(string selector)
        {
            IJSObjectReference module = await moduleTask.Value;
            // The count is produced on the JavaScript side and deserialized as an int.
            return await module.InvokeAsync<int>("CountElementExistToHTML", selector);
        }

        /// <summary>
        /// Width and height come back from JavaScript as ints, so fractional sizes cannot be
        /// carried as fractions.
        /// </summary>
        public async ValueTask<int> GetWidthBySelector(string selector)
        {
            IJSObjectReference module = await moduleTask.Value;
            return await module.InvokeAsync<int>("GetWidthBySelector", selector);
        }

        public async ValueTask<int> GetHeightBySelector(string selector)
        {
            IJSObjectReference module = await moduleTask.Value;
            return await module.InvokeAsync<int>("GetHeightBySelector", selector);
        }

        public async ValueTask DragAndDropModal(string className)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<dynamic>("DragAndDropModal", className);
        }

        public async ValueTask Resizable(string className)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<dynamic>("Resizable", className);
        }

        public async ValueTask ResizableColumn(string className)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<dynamic>("ResizableColumn", className);
        }

        public async ValueTask<string> Prompt(string message)
        {
            IJSObjectReference module = await moduleTask.Value;
            // The exported name here is lowercase showPrompt, unlike the method name, and the
            // exported name is what must match.
            return await module.InvokeAsync<string>("showPrompt", message);
        }

        /// <summary>
        /// With the default argument, calling this with only an element passes true.
        /// </summary>
        public async ValueTask EnableNavButton(ElementReference element, bool enable = true)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<string>("EnableNavButton", element, enable);
        }

        public async ValueTask SetInputValue<T>(ElementReference element, T elementValue)
        {
            IJSObjectReference module = await moduleTask.Value;
            // The generic value is JSON-serialized by the interop layer before the function
            // receives it.
            await module.InvokeAsync<string>("SetInputValue", element, elementValue);
        }

        /// <summary>
        /// The five notification properties are passed as separate positional arguments, so their
        /// order must match the ShowNotification parameters.
        /// </summary>
        public async ValueTask Notification(Notification notification)
            => await (await moduleTask.Value).InvokeAsync<dynamic>("ShowNotification", notification.Message, notification.Icon, notification.ShowLoad, notification.Time, notification.Style);

        public async ValueTask ParentComboBox(string father, string child)
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<dynamic>("ParentComboBox", father, child);
        }

        public async ValueTask<bool> CopyToClipboard(string text)
        {
            IJSObjectReference module = await moduleTask.Value;
            // Success or failure of the copy is reported back as a bool from JavaScript.
            return await module.InvokeAsync<bool>("CopyToClipboard", text);
        }

        /// <summary>
        /// Passing the DotNetObjectReference lets the script call back into the .NET object. The
        /// caller keeps ownership and must keep it alive while the timer runs. The storage key
        /// defaults to "pelremex" and the time argument defaults to 1_800_000.
        /// </summary>
        public async ValueTask IdleTimer<T>(DotNetObjectReference<T> dotNetObjectReference, string storageKey = "pelremex", int time = 1_800_000) where T : class
        {
            IJSObjectReference module = await moduleTask.Value;
            await module.InvokeAsync<dynamic>("IdleTimer", dotNetObjectReference, storageKey, time);
        }

        // Quill Editor
        public async ValueTask<dynamic> SaveAs(string filename, byte[] data)
           => await (await moduleTask.Value).InvokeAsync<dynamic>("saveAsFile", filename, Convert.ToBase64String(data));

        /// <summary>
        /// Each Quill wrapper passes the editor's element reference, so the JavaScript side can
        /// find the editor bound to that element.
        /// </summary>
        public async ValueTask<dynamic> InsertQuillText(ElementReference quillElement, string text)
            => await (await moduleTask.Value).InvokeAsync<dynamic>("InsertQuillText", quillElement, text);

        public async ValueTask<dynamic> InsertQuillImage(ElementReference quillElement, string imageURL)
            => await (await moduleTask.Value).InvokeAsync<dynamic>("InsertQuillImage", quillElement, imageURL);

        public async ValueTask<dynamic> InsertQuillVideo(ElementReference quillElement, string videoURL)
            => await (await moduleTask.Value).InvokeAsync<dynamic>("InsertQuillVideo", quillElement, videoURL);

        public async ValueTask<dynamic> EnableQuillEditor(ElementReference quillElement, bool mode)
            => await (await moduleTask.Value).InvokeAsync<dynamic>("EnableQuillEditor", quillElement, mode);

        /// <summary>
        /// This sends HTML markup, whereas LoadQuillContent sends the string through a separate
        /// function that GetContent mirrors.
        /// </summary>
        public async ValueTask<dynamic> LoadQuillHTMLContent(ElementReference quillElement, string quillHTMLContent)
            => await (await moduleTask.Value).InvokeAsync<dynamic>("LoadQuillHTMLContent", quillElement, quillHTMLContent);

        public async ValueTask<dynamic> LoadQuillContent(ElementReference quillElement, string Content)
            => await (await moduleTask.Value).InvokeAsync<dynamic>("LoadQuillContent", quillElement, Content);

        /// <summary>
        /// The three getters differ only in the exported function used: HTML, plain text or editor
        /// content, each returned as a string.
        /// </summary>
        public async ValueTask<string> GetHTML(ElementReference quillElement)
            => await (await moduleTask.Value).InvokeAsync<string>("GetQuillHTML", quillElement);

        public async ValueTask<string> GetText(ElementReference quillElement)
            => await (await moduleTask.Value).InvokeAsync<string>("GetQuillText", quillElement);

        public async ValueTask<string> GetContent(ElementReference quillElement)
            => await (await moduleTask.Value).InvokeAsync<string>("GetQuillContent", quillElement);

        /// <summary>
        /// Intanciación del Quill Editor
        /// </summary>
        /// <param name="quillElement"></param>
        /// <param name="toolbar"></param>
        /// <param name="readOnly"></param>
        /// <param name="placeholder"></param>
        /// <param name="theme"></param>
        /// <param name="formats"></param>
        /// <param name="debugLevel">['error', 'warn', 'log', 'info']</param>
        /// <returns></returns>
        public async ValueTask<string> CreateQuill(ElementReference quillElement,
                                                   ElementReference toolbar,
                                                   bool readOnly,
                                                   string placeholder,
                                                   string theme,
                                                   string[] formats,
                                                   string debugLevel)
            => await (await moduleTask.Value).InvokeAsync<string>("CreateQuill", quillElement, toolbar, readOnly, placeholder, theme, formats, debugLevel);

        /// <summary>
        /// DisposeAsync is the only place the module reference is released.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            // Checking IsValueCreated stops disposal from starting an import just to dispose it. A
            // module that was never loaded needs no cleanup.
            if (!moduleTask.IsValueCreated) return;

            // If the import had failed, this await rethrows that failure during disposal.
            IJSObjectReference module = await moduleTask.Value;
            await module.DisposeAsync();
        }
    }
}
