// Stand-in for the host application's framework, which loads the document and is not part of this
// project: only the members the document calls.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>A document the host shows; the host hands it its parameters through SetUp.</summary>
    public class DocumentBase : UserControl
    {
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}

namespace Labs.Filtering
{
    /// <summary>The host's grid; its column filters are not needed here.</summary>
    public class FilteringDataGrid : DataGrid
    {
    }
}

namespace ReflectionStudio.Core.Events
{
    /// <summary>The host's message log: messages are written to the console.</summary>
    public static class Tracer
    {
        public static void Error(string message, Exception exception)
        {
            Console.Error.WriteLine("Error: " + exception.Message + Environment.NewLine + message);
        }

        public static void Speak(string message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace ReflectionStudio.Core.Helpers
{
    /// <summary>Shows the wait cursor on the element until disposed.</summary>
    public class LongOperation : IDisposable
    {
        private readonly FrameworkElement element;

        public LongOperation(FrameworkElement element, string message)
        {
            this.element = element;
            element.Cursor = Cursors.Wait;
            ReflectionStudio.Core.Events.Tracer.Speak(message);
        }

        public void Dispose()
        {
            element.Cursor = null;
        }
    }
}
