/*
 * Interprets one typed line at a time against the app running in a DeviceHost and acts as a user
 * would. Each line is split into a command word and up to two arguments, and the binding context
 * of the page in front is the view model that set and tap act on. The page, set, tap and scroll
 * commands find properties, commands and ListViews by reflection, so the names typed are property
 * names, matched without regard to case. Device commands such as scan, photo, gps and offline go
 * to the host's services, and wait runs the host's loop. Parse turns typed values into objects,
 * and Format, Describe and Shorten turn them back into text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.Geolocator.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace BrivaVan.Host
{
    /// <summary>The typed commands: each does what the user would do on the phone.</summary>
    public sealed class CommandRunner
    {
        /// <summary>
        /// Only public instance members are seen, so private fields and static state of a view
        /// model are never listed or set.
        /// </summary>
        private const BindingFlags Public = BindingFlags.Public | BindingFlags.Instance;
        /// <summary>
        /// Printed for any unknown command word, and also for scan followed by a kind other than
        /// nfc or qr.
        /// </summary>
        private const string Usage = "commands: page, set NAME VALUE, tap NAME [ARG], tap LIST ROW, scroll LIST, draw X1 Y1 X2 Y2, answer TEXT, back, scan nfc ID, scan qr TEXT, photo FILE, gps LAT LON, offline, online, sleep, resume, wait [SECONDS], quit";
        /// <summary>
        /// The key behind VisualElement.IsFocused, which outside code cannot set. It is read once
        /// by reflection, and Set uses it to focus and unfocus a picker as a renderer does.
        /// </summary>
        private static readonly BindablePropertyKey IsFocusedKey = (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        private readonly DeviceHost _host;
        public CommandRunner(DeviceHost host) => _host = host;

        /// <summary>
        /// Set by quit so the caller's read loop can stop.
        /// </summary>
        public bool HasQuit { get; private set; }

        /// <summary>
        /// Example: 'tap Sites 2' gives command tap, first Sites and second 2. rest keeps
        /// everything after the command word, so answer and draw see all of their words. The view
        /// model is taken from the page in front before the command runs.
        /// </summary>
        public void Execute(string line)
        {
            var (command, rest) = Split(line);
            var (first, second) = Split(rest);
            var viewModel = _host.TopPage()?.BindingContext;
            switch (command.ToLowerInvariant())
            {
                // A blank line does nothing.
                case "": break;
                case "page": PrintPage(_host.TopPage()); break;
                case "set": Set(viewModel, first, second); break;
                case "tap": Tap(viewModel, first, second); break;
                // The whole rest is the answer, so it may contain spaces. Nothing is printed when
                // an open dialog accepts it.
                case "answer": Console.Write(_host.Dialogs.Answer(rest) ? string.Empty : $"no open dialog takes '{rest}'{Environment.NewLine}"); break;
                case "back": _host.Back(); break;
                case "scroll": Scroll(first); break;
                case "draw": Draw(rest); break;
                // Only the word after scan chooses the scanner. The ID or text is the remainder of
                // the line, spaces included.
                case "scan" when first == "nfc": _host.Nfc.Scan(second); break;
                case "scan" when first == "qr": ScanQr(second); break;
                case "photo": Photo(rest); break;
                case "gps":
                    Console.WriteLine($"[gps] {first} {second}");
                    // The coordinates are parsed in the invariant culture, so 51.5 needs a dot
                    // whatever the machine's language. A bad number throws FormatException out of
                    // Execute.
                    _host.Geolocator.SetPosition(new Position { Latitude = double.Parse(first, CultureInfo.InvariantCulture), Longitude = double.Parse(second, CultureInfo.InvariantCulture) });
                    break;
                case "offline":
                case "online":
                    Console.WriteLine($"[device] {command}");
                    _host.Connectivity.SetConnected(command == "online");
                    break;
                case "sleep": _host.Sleep(); break;
                case "resume": _host.Resume(); break;
                // With no argument the loop runs for one second; 'wait 2.5' runs it for 2.5
                // seconds.
                case "wait": _host.Loop.RunFor(TimeSpan.FromSeconds(rest.Length == 0 ? 1 : double.Parse(rest, CultureInfo.InvariantCulture))); break;
                case "quit":
                    // Sends the app to the background first, as leaving it would. Sleep does
                    // nothing if the app is already asleep.
                    _host.Sleep();
                    HasQuit = true;
                    break;
                default: Console.WriteLine(Usage); break;
            }
        }

        /// <summary>The page, its view model's fields with their values, its commands, and what is open over it.</summary>
        private void PrintPage(Page page)
        {
            // The title is added only when the page has one.
            Console.WriteLine(page == null ? "no page is shown" : $"page {page.GetType().Name}" + (string.IsNullOrEmpty(page.Title) ? string.Empty : $" \"{page.Title}\""));
            var viewModel = page?.BindingContext;
            // Indexers and unreadable properties are left out because they have no single value.
            // With no page or view model, nothing is listed here.
            var properties = viewModel?.GetType().GetProperties(Public).Where(p => p.GetIndexParameters().Length == 0 && p.CanRead).ToList() ?? new List<PropertyInfo>();
            // Plain values are printed first and commands after them, each group in reflection's
            // order.
            foreach (var property in properties.Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType)))
            {
                Console.WriteLine($"  {property.Name} = {Read(property, viewModel, Format)}");
            }
            foreach (var property in properties.Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)))
            {
                // Shows whether CanExecute(null) is true at this moment. A CanExecute that throws
                // shows as cannot run, and a getter that throws shows its exception type.
                Console.WriteLine($"  {property.Name}  [command, {Read(property, viewModel, c => c == null ? "none" : CanExecute((ICommand)c, null) ? "can run" : "cannot run now")}]");
            }
            foreach (var (name, list) in Lists(page))
            {
                Console.WriteLine($"  list {name}:");
                var rows = Rows(list);
                // Rows are numbered from 1, which is the numbering that 'tap LIST ROW' expects.
                for (int row = 0; row < rows.Count; row++)
                {
                    Console.WriteLine($"    {row + 1}. {RowText(rows[row].Cell)}");
                }
            }
            // The loading indicator is shown only when UserDialogs.Instance is a UserDialogsImpl
            // whose current loading is a ProgressDialog.
            if ((UserDialogs.Instance as UserDialogsImpl)?.CurrentLoading is ProgressDialog loading)
            {
                Console.WriteLine($"  (loading indicator: {loading.Title})");
            }
            foreach (var dialog in _host.Dialogs.Showing())
            {
                Console.WriteLine("  " + dialog);
            }
        }

        /// <summary>Sets a view-model property, as typing into its field (or choosing in its picker) does.</summary>
        private void Set(object viewModel, string name, string text)
        {
            // The name is matched without regard to case, so 'set username bob' finds UserName. A
            // property with no public setter counts as no field.
            var property = viewModel?.GetType().GetProperty(name, Public | BindingFlags.IgnoreCase);
            if (property?.SetMethod?.IsPublic != true)
            {
                Console.WriteLine($"the page has no field {name}");
                return;
            }
            // The value is parsed before anything changes, so bad input throws and leaves the view
            // model untouched.
            var value = Parse(text, property.PropertyType, viewModel);
            // A form's date and time pickers are bound through their question (RootViewModel.DateTimeValue).
            var (picker, chosen) = (_host.TopPage()?.Descendants().OfType<View>() ?? Enumerable.Empty<View>())
                .Select(v => (View: v, Chosen: v is Picker ? Picker.SelectedItemProperty : v is DatePicker ? DatePicker.DateProperty : v is TimePicker ? TimePicker.TimeProperty : null))
                .FirstOrDefault(p => p.Chosen != null && BoundPath(p.View, p.Chosen)?.Split('.').Last() == property.Name);
            // A picker matches when the last segment of its binding path is the property's name,
            // so a path Question.Answer matches a property named Answer.
            if (picker != null)
            {
                // The finger opens the picker's dialog (the picker has the focus), chooses, and the dialog closes.
                ((IElementController)picker).SetValueFromRenderer(IsFocusedKey, true);
                // Setting the picker's own property lets its binding carry the value to the
                // source, as a real choice does.
                picker.SetValue(chosen, value);
                ((IElementController)picker).SetValueFromRenderer(IsFocusedKey, false);
            }
            else
            {
                // With no bound picker, the setter runs directly, as an entry's binding would when
                // text is typed.
                property.SetValue(viewModel, value);
            }
            // The value is read back after the set, so a setter that alters or rejects it shows
            // what was actually kept.
            Console.WriteLine($"{property.Name} = {Read(property, viewModel, Format)}");
        }

        /// <summary>The path of the binding that sets the element's property, if one does.</summary>
        private static string BoundPath(BindableObject element, BindableProperty property)
        {
            // BindableObject keeps each property's context privately, so this reads it by
            // reflection and then reads the context's Binding field. The result is null when the
            // property has no context or when its binding is not a Binding.
            var context = typeof(BindableObject).GetMethod("GetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(element, new object[] { property });
            return (context?.GetType().GetField("Binding")?.GetValue(context) as Binding)?.Path;
        }

        /// <summary>Runs a view-model command, as a tap on its button does: only if it can run.</summary>
        private void Tap(object viewModel, string name, string text)
        {
            // 'tap Save' finds a command property named Save or SaveCommand, without regard to
            // case. Only properties whose type is an ICommand count.
            var property = viewModel?.GetType().GetProperties(Public).FirstOrDefault(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)
                && (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(p.Name, name + "Command", StringComparison.OrdinalIgnoreCase)));
            // When no command is found, or the property is null, the name is tried as a list. The
            // argument must then be a row from 1 to the row count, so 'tap Sites 0' reports no
            // command.
            if (!(property?.GetValue(viewModel) is ICommand command))
            {
                var list = Lists(_host.TopPage()).FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase)).List;
                if (list != null && int.TryParse(text, out var row) && row >= 1 && row <= Rows(list).Count)
                {
                    TapRow(list, row - 1);
                    return;
                }
                Console.WriteLine($"the page has no command {name}");
                return;
            }
            var type = command.GetType();
            // Walks up to the first generic base type, such as Command<T>, whose T sets the
            // argument's type. A command with no generic base takes the text as a string.
            while (type != null && !type.IsGenericType)
            {
                type = type.BaseType;
            }
            // An empty argument is passed as null, as a button with no CommandParameter sends.
            var argument = text.Length == 0 ? null : Parse(text, type?.GetGenericArguments()[0] ?? typeof(string), viewModel);
            // A CanExecute that throws counts as cannot run, so an unsuitable argument is reported
            // instead of thrown.
            if (!CanExecute(command, argument))
            {
                Console.WriteLine($"{property.Name} cannot run now");
                return;
            }
            command.Execute(argument);
        }

        /// <summary>A tap on a list's row (1 is the first), as the finger does: a disabled row takes none.</summary>
        private static void TapRow(ListView list, int row)
        {
            // Group is -1 for an ungrouped list, which takes the one-index tap. A grouped row
            // passes its group and its place within that group.
            var (cell, group, index) = Rows(list)[row];
            if (!cell.IsEnabled)
            {
                Console.WriteLine($"row {row + 1} takes no tap");
                return;
            }
            if (group < 0)
            {
                list.NotifyRowTapped(index, cell);
            }
            else
            {
                list.NotifyRowTapped(group, index, cell);
            }
        }

        /// <summary>A list's rows; a grouped list's are its groups' rows in turn, each with its group and place in it.</summary>
        private static List<(Cell Cell, int Group, int Index)> Rows(ListView list) => list.IsGroupingEnabled
            ? Enumerable.Range(0, list.TemplatedItems.Count).SelectMany(g => ((ITemplatedItemsList<Cell>)list.TemplatedItems).GetGroup(g).Select((c, i) => (c, g, i))).ToList()
            : list.TemplatedItems.Select((c, i) => (c, -1, i)).ToList();

        /// <summary>Scrolls a list down to its end: each of its rows comes into view in turn.</summary>
        private void Scroll(string name)
        {
            // The list is chosen by the name Lists gives it, without regard to case. A list that
            // no property names is found as 'list'.
            var list = Lists(_host.TopPage()).FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase)).List;
            if (list == null)
            {
                Console.WriteLine($"the page has no list {name}");
                return;
            }
            // The rows are taken before the loop, so rows added by an appearing handler during the
            // loop, such as a further page of results, appear only on the next scroll.
            foreach (var row in Rows(list))
            {
                list.SendCellAppearing(row.Cell);
            }
        }

        /// <summary>The page's lists, each named by the view-model property it shows.</summary>
        private static IEnumerable<(string Name, ListView List)> Lists(Page page)
        {
            // A list's name is the view-model property whose value is the same object as its
            // ItemsSource. A list bound to anything else is named 'list'.
            var viewModel = page?.BindingContext;
            // Strings are enumerable but are left out, so a text property never names a list.
            var properties = viewModel?.GetType().GetProperties(Public).Where(p => p.GetIndexParameters().Length == 0 && typeof(IEnumerable).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(string)).ToList();
            return (page?.Descendants().OfType<ListView>() ?? Enumerable.Empty<ListView>())
                .Select(l => (properties?.FirstOrDefault(p => l.ItemsSource != null && ReferenceEquals(Value(p, viewModel), l.ItemsSource))?.Name ?? "list", l)).ToList();
        }

        /// <summary>A row as its cell reads: the texts of its visible labels.</summary>
        private static string RowText(Cell cell) => cell is TextCell text ? $"{text.Text} | {text.Detail}"
            : string.Join(" | ", cell.Descendants().OfType<Label>().Where(l => l.IsVisible && !string.IsNullOrEmpty(l.Text)).Select(l => Shorten(l.Text)));

        /// <summary>A finger's stroke across the canvas in front (canvas pixels), then the screen's repaint.</summary>
        private void Draw(string text)
        {
            // Example: 'draw 10 20 110 20' gives four floats in canvas pixels. A word that is not
            // a number throws FormatException.
            var points = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(t => float.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            // The first canvas in tree order that has been laid out and is visible, together with
            // every parent, is used.
            var canvas = _host.TopPage()?.Descendants().OfType<SKCanvasView>().FirstOrDefault(c => c.Width > 0 && DeviceHost.IsShown(c));
            if (canvas == null || points.Length != 4)
            {
                Console.WriteLine(canvas == null ? "no canvas is shown" : "draw X1 Y1 X2 Y2");
                return;
            }
            // Press, move and release share touch id 1, so handlers see one straight stroke with
            // no points in between.
            canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Pressed, new SKPoint(points[0], points[1])));
            canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Moved, new SKPoint(points[2], points[3])));
            canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Released, new SKPoint(points[2], points[3])));
            // The repaint request lets the canvas draw the stroke, as the screen would after a
            // touch.
            canvas.InvalidateSurface();
        }

        /// <summary>
        /// Works only when the page in front is the ZXing scanner page. The result carries the text
        /// as UTF-8 bytes and no result points, and reports its format as QR code.
        /// </summary>
        private void ScanQr(string text)
        {
            if (!(_host.TopPage() is ZXingScannerPage scanner))
            {
                Console.WriteLine("no scanner is open");
            }
            else if (!scanner.ReportResult(new ZXing.Result(text, Encoding.UTF8.GetBytes(text), null, ZXing.BarcodeFormat.QR_CODE)))
            {
                Console.WriteLine("the scanner is not scanning");
            }
        }

        /// <summary>
        /// A missing file prints a message and clears NextPhotoPath. GetFullPath resolves a
        /// relative name against the current folder now.
        /// </summary>
        private void Photo(string file)
        {
            Console.WriteLine(File.Exists(file) ? $"[camera] the next photo is {file}" : $"no file {file}");
            _host.Media.NextPhotoPath = File.Exists(file) ? Path.GetFullPath(file) : null;
        }

        /// <summary>
        /// Examples: a string prints in quotes, 3.5 prints in the invariant culture, and a list of
        /// five prints its count, its first three items and an ellipsis. Strings are matched before
        /// IEnumerable because a string is also enumerable.
        /// </summary>
        private static string Format(object value)
        {
            switch (value)
            {
                case null: return "null";
                case string text: return "\"" + Shorten(text) + "\"";
                case Color color: return color.ToHex();
                case IFormattable formattable: return formattable.ToString(null, CultureInfo.InvariantCulture);
                case IEnumerable items:
                    var list = items.Cast<object>().ToList();
                    return $"[{list.Count} item(s)" + (list.Count == 0 ? "]" : ": " + Shorten(string.Join(", ", list.Take(3).Select(Describe))) + (list.Count > 3 ? ", ...]" : "]"));
                default: return Shorten(Describe(value));
            }
        }

        /// <summary>
        /// Typed text as a value of the type; for other types, the item of one of the view model's
        /// lists whose text, or one of whose string properties, is the text.
        /// </summary>
        private static object Parse(string text, Type type, object viewModel)
        {
            // A Nullable<int> is parsed as int. The word null gives null only for nullable or
            // reference types, so 'null' for an int goes on to Convert and throws.
            var underlying = Nullable.GetUnderlyingType(type);
            type = underlying ?? type;
            if (text == "null" && (underlying != null || !type.IsValueType))
            {
                return null;
            }
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            // Enum names ignore case, so 'high' finds High. TimeSpan takes the invariant form such
            // as 01:30:00.
            if (type.IsEnum || type == typeof(Guid) || type == typeof(TimeSpan))
            {
                return type.IsEnum ? Enum.Parse(type, text, true) : type == typeof(Guid) ? Guid.Parse(text) : (object)TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            // Other convertible types, such as int, bool or double, go through Convert in the
            // invariant culture.
            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            // Any other type is looked up in the items of the view model's public enumerable
            // properties. The first item of that type whose Describe text, or any public string
            // property, equals the text exactly is used; if none matches, ArgumentException is
            // thrown.
            return viewModel.GetType().GetProperties(Public)
                .Where(p => p.GetIndexParameters().Length == 0 && typeof(IEnumerable).IsAssignableFrom(p.PropertyType) && p.PropertyType != typeof(string))
                .SelectMany(p => (p.GetValue(viewModel) as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                .FirstOrDefault(o => type.IsInstanceOfType(o) && (Describe(o) == text || o.GetType().GetProperties(Public)
                    .Any(p => p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0 && (string)p.GetValue(o) == text)))
                ?? throw new ArgumentException($"no {type.Name} '{text}' in the page's lists");
        }

        /// <summary>
        /// A getter that throws is printed as its exception type, for example
        /// &lt;NullReferenceException&gt;, so one bad property does not stop the listing.
        /// </summary>
        private static string Read(PropertyInfo property, object viewModel, Func<object, string> format)
        {
            try
            {
                return format(property.GetValue(viewModel));
            }
            catch (TargetInvocationException ex)
            {
                return $"<{ex.InnerException?.GetType().Name}>";
            }
        }

        /// <summary>
        /// Same guard when matching lists: a getter that throws gives null, so that property names
        /// no list.
        /// </summary>
        private static object Value(PropertyInfo property, object viewModel)
        {
            try
            {
                return property.GetValue(viewModel);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Any exception counts as cannot run.
        /// </summary>
        private static bool CanExecute(ICommand command, object argument)
        {
            try
            {
                return command.CanExecute(argument);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// When ToString gives the full type name, which is its default, the short name is shown
        /// instead, so A.B.Item becomes Item. Null gives the word null.
        /// </summary>
        private static string Describe(object value) => value?.ToString() == value?.GetType().FullName ? value.GetType().Name : value?.ToString() ?? "null";

        private static string Shorten(string text)
        {
            // Line breaks become spaces so a value stays on one console line. An 80-character text
            // becomes its first 70 characters plus '...'.
            text = text.Replace("\r", string.Empty).Replace("\n", " ");
            return text.Length <= 70 ? text : text.Substring(0, 70) + "...";
        }

        private static (string, string) Split(string text)
        {
            // Splits at the first run of spaces: ' tap  Save now ' gives (tap, Save now). An empty
            // line gives two empty strings.
            var parts = text.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            return (parts.Length > 0 ? parts[0] : string.Empty, parts.Length > 1 ? parts[1].Trim() : string.Empty);
        }
    }
}
