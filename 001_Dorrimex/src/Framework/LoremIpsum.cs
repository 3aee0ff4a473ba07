/*
 * Provides fixed placeholder text: five Latin filler paragraphs and helpers that join all of them,
 * or the first few, with a chosen separator. Text joins all five with one newline each. The
 * counted GetText overload turns a line-break count into a separator string and delegates to the
 * separator overload, so both overloads handle the paragraph limit the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dorrimex.Framework
{
    public static class LoremIpsum
    {
        /// <summary>
        /// The five paragraphs sit in a read-only collection, so callers can index and enumerate
        /// them but can't add, remove or replace entries through this list. Their order matters,
        /// because a paragraph limit always takes from the start.
        /// </summary>
        public static IReadOnlyList<string> Paragraphs = new ReadOnlyCollection<string>(new List<string>(new[]
        {
            "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Sit amet luctus venenatis lectus magna fringilla. Viverra justo nec ultrices dui sapien eget. Enim facilisis gravida neque convallis a cras semper. Congue quisque egestas diam in arcu cursus euismod quis viverra. Diam vel quam elementum pulvinar. Tristique sollicitudin nibh sit amet commodo nulla facilisi nullam. Lectus proin nibh nisl condimentum id venenatis a condimentum vitae. Sed faucibus turpis in eu mi. Tempus egestas sed sed risus pretium quam.",
            "Volutpat est velit egestas dui id ornare arcu. Quam nulla porttitor massa id neque aliquam vestibulum morbi. Velit euismod in pellentesque massa placerat duis ultricies. Scelerisque purus semper eget duis at tellus at. In hendrerit gravida rutrum quisque non tellus orci ac. Habitant morbi tristique senectus et netus. At consectetur lorem donec massa sapien faucibus et molestie. Dui ut ornare lectus sit amet est placerat in egestas. Sem fringilla ut morbi tincidunt augue interdum velit. Ac tortor dignissim convallis aenean et. Nunc sed id semper risus in hendrerit gravida rutrum. Enim nulla aliquet porttitor lacus. Eu facilisis sed odio morbi. Ut faucibus pulvinar elementum integer enim neque volutpat. Tortor pretium viverra suspendisse potenti nullam ac tortor vitae. Elit ut aliquam purus sit amet luctus venenatis. Urna condimentum mattis pellentesque id nibh tortor.",
            "Vestibulum mattis ullamcorper velit sed. Facilisi etiam dignissim diam quis enim lobortis scelerisque fermentum. Aliquet nibh praesent tristique magna sit amet purus. Ullamcorper malesuada proin libero nunc consequat interdum varius. Faucibus ornare suspendisse sed nisi. Pretium viverra suspendisse potenti nullam ac tortor vitae purus faucibus. Lorem ipsum dolor sit amet consectetur adipiscing elit pellentesque habitant. Magna ac placerat vestibulum lectus mauris ultrices eros. Neque laoreet suspendisse interdum consectetur libero. Mi sit amet mauris commodo quis. Dolor sit amet consectetur adipiscing elit ut aliquam purus sit. Sed risus ultricies tristique nulla. Eget gravida cum sociis natoque penatibus et. Duis convallis convallis tellus id interdum velit laoreet id. Ac odio tempor orci dapibus ultrices in. Eget mi proin sed libero enim sed faucibus turpis. Facilisis sed odio morbi quis commodo odio aenean sed. Lobortis scelerisque fermentum dui faucibus in ornare quam viverra orci. Ac placerat vestibulum lectus mauris ultrices eros in cursus turpis.",
            "Ornare lectus sit amet est placerat in egestas erat. In nulla posuere sollicitudin aliquam. Eget egestas purus viverra accumsan in. Lobortis feugiat vivamus at augue eget arcu dictum varius. Cras tincidunt lobortis feugiat vivamus at augue eget arcu dictum. Arcu bibendum at varius vel pharetra. Sit amet tellus cras adipiscing. Quis risus sed vulputate odio ut. Cursus mattis molestie a iaculis at. Magna eget est lorem ipsum dolor sit. Scelerisque eleifend donec pretium vulputate sapien. Fermentum odio eu feugiat pretium nibh ipsum consequat nisl. Dignissim enim sit amet venenatis urna cursus eget nunc scelerisque. Netus et malesuada fames ac turpis egestas integer.",
            "Ac tortor vitae purus faucibus ornare suspendisse sed nisi. Vulputate ut pharetra sit amet aliquam id diam maecenas. Non sodales neque sodales ut etiam sit amet nisl purus. Ullamcorper eget nulla facilisi etiam. Mollis nunc sed id semper risus in hendrerit gravida rutrum. Sed velit dignissim sodales ut. Viverra justo nec ultrices dui sapien. Non nisi est sit amet facilisis. Egestas maecenas pharetra convallis posuere. Natoque penatibus et magnis dis parturient montes."
        }));

        /// <summary>
        /// Equal to GetText(1) with no limit. Environment.NewLine goes between paragraphs and not
        /// after the last one, so five paragraphs produce four separators.
        /// </summary>
        public static string Text => string.Join(Environment.NewLine, Paragraphs);

        /// <summary>
        /// The separator is used exactly as given. A separator of two newlines leaves one blank
        /// line between paragraphs, and a separator of ", " keeps everything on one line.
        /// </summary>
        public static string GetText(string separator, int? paragraphs)
        {
            // paragraphs > 0 is a lifted comparison: null, zero and negative values all evaluate
            // to false and select every paragraph. A positive count takes that many from the
            // start, and Take stops at the end of the list, so 3 yields the first three and 10
            // yields all five without error.
            return string.Join(separator, paragraphs > 0 ? Paragraphs.Take(paragraphs.Value) : Paragraphs);
        }

        /// <summary>
        /// Creates generated text.
        /// </summary>
        /// <param name="lineBreaksCount">Number of line breakes separating paragraphs.</param>
        /// <param name="paragraphs">Number of paragraphs to include. Null by default, which includes all paragraphs.</param>
        public static string GetText(int lineBreaksCount = 1, int? paragraphs = null)
        {
            // A count below 1 falls back to a single space, which joins the paragraphs on one
            // line. Otherwise the platform newline is repeated: 2 gives "\r\n\r\n" on Windows, one
            // blank line between paragraphs.
            string separator = (lineBreaksCount < 1) ? ' '.ToString() : string.Concat(Enumerable.Repeat(Environment.NewLine, lineBreaksCount));
            // GetText(2, 2) therefore returns the first two paragraphs with one blank line between
            // them.
            return GetText(separator, paragraphs);
        }
    }
}
