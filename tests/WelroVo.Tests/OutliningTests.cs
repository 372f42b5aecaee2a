/*
 * Checks the outlining regions the editor extension produces for script text. Each test builds a
 * buffer of text, gets the tagger through MEF composition as the editor would, and compares the
 * collapsed text, hint text and spans of the region tags with what the block and comment rules
 * should give. Every test goes through Regions, so each one also checks that the provider hands
 * back one tagger per buffer.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Tagging;
using WelroVo.EditorStandIn;
using Xunit;

namespace WelroVo.Tests
{
    public class OutliningTests
    {
        /// <summary>
        /// Composes the outlining provider through MEF as the editor does, asks it for a tagger on
        /// a buffer of the text and reads the tags once the tagger reports them.
        /// </summary>
        static ITagSpan<IOutliningRegionTag>[] Regions(string text)
        {
            // The type catalog adds EditorOptionsFactory to every part the WelroVo assembly
            // exports; Single fails the test unless exactly one ITaggerProvider results.
            var catalog = new AggregateCatalog(new AssemblyCatalog(Assembly.Load("WelroVo")), new TypeCatalog(typeof(EditorOptionsFactory)));
            var container = new CompositionContainer(catalog);
            var provider = container.GetExportedValues<ITaggerProvider>().Single();

            var buffer = new TextBuffer(text);
            var tagger = provider.CreateTagger<IOutliningRegionTag>(buffer);
            // Asking twice for the same buffer must give the same tagger instance.
            Assert.Same(tagger, provider.CreateTagger<IOutliningRegionTag>(buffer));

            var changed = new ManualResetEventSlim();
            tagger.TagsChanged += (sender, args) => changed.Set();
            // The wait is capped at ten seconds and its result is not checked, so the tags are
            // read whether or not TagsChanged fired.
            changed.Wait(TimeSpan.FromSeconds(10));

            var snapshot = buffer.CurrentSnapshot;
            return tagger.GetTags(new NormalizedSnapshotSpanCollection(new SnapshotSpan(snapshot, 0, snapshot.Length))).ToArray();
        }

        [Fact]
        public void NestedBlocksGiveOneRegionEach()
        {
            var text = "PROC MAIN()\r\n    IF TRUE\r\n        WAIT(0)\r\n    ENDIF\r\nENDPROC\r\n";

            var regions = Regions(text);

            // Regions are expected in order of their start in the text, outer block first.
            Assert.Equal(new[] { "PROC MAIN()", "IF TRUE" }, regions.Select(r => (string)r.Tag.CollapsedForm).ToArray());
            // The PROC region ends where the ENDPROC line starts, not after it.
            Assert.Equal(text.IndexOf("ENDPROC"), regions[0].Span.End.Position);
            var newLine = Environment.NewLine;
            // The hint lines are joined with Environment.NewLine, not the buffer's \r\n, so the
            // expected string is built the same way.
            Assert.Equal($"IF TRUE{newLine}    WAIT(0){newLine}{newLine}", regions[1].Tag.CollapsedHintForm);
        }

        [Fact]
        public void CommentRunsAndBlockCommentsGiveCommentRegions()
        {
            var text = "// first\r\n// second\r\n/* one\r\n   two */\r\nSCRIPT\r\n/* single */\r\n  A()\r\nENDSCRIPT\r\n// alone\r\n";

            var regions = Regions(text);

            Assert.Equal(new[] { "/**/", "/**/", "SCRIPT" }, regions.Select(r => (string)r.Tag.CollapsedForm).ToArray());
            // The region covers the run up to the end of its last line, without the final line
            // break.
            Assert.Equal("// first\r\n// second", regions[0].Span.GetText());
            Assert.Equal("/* one\r\n   two */", regions[1].Span.GetText());
        }

        [Fact]
        public void BlocksOnOneLineAndUnmatchedEndsGiveNoRegion()
        {
            // IF A ENDIF opens and closes on one line, and the first ENDWHILE has no WHILE before
            // it, so only WHILE B with its ENDWHILE may yield a region; Single fails if none or
            // more than one is found.
            var regions = Regions("IF A ENDIF\r\nENDWHILE\r\nWHILE B\r\n  A()\r\nENDWHILE\r\n");

            Assert.Equal("WHILE B", regions.Single().Tag.CollapsedForm);
        }
    }
}
