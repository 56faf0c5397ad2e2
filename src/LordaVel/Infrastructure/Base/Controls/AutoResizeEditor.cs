using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Controls;

/// <summary>
/// Custom Editor that automatically resizes to fit content
/// </summary>
public class AutoResizeEditor : Editor
{
    /// <summary>
    /// Shared by OnPropertyChanged and OnSizeAllocated, so neither recalculates while the other is
    /// setting HeightRequest.
    /// </summary>
    private bool _isMeasuring = false;
    /// <summary>
    /// Holds the last clamped result. The early returns of 100 in CalculateRequiredHeight leave it
    /// unchanged.
    /// </summary>
    private double _lastCalculatedHeight = 100;
    
    /// <summary>
    /// Called when a property changes to trigger resize
    /// </summary>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        
        // Triggers resize only for core properties that affect text layout
        if (propertyName == TextProperty.PropertyName || 
            propertyName == FontSizeProperty.PropertyName ||
            propertyName == WidthProperty.PropertyName ||
            propertyName == HorizontalOptionsProperty.PropertyName)
        {
            // HeightRequest is not in the list above, so setting it here does not restart this
            // branch.
            if (!_isMeasuring)
            {
                _isMeasuring = true;
                try
                {
                    InvalidateMeasure();
                    HeightRequest = CalculateRequiredHeight();
                }
                finally
                {
                    _isMeasuring = false;
                }
            }
        }
    }
    
    /// <summary>
    /// Override measure to provide correct height based on content
    /// </summary>
    protected override Microsoft.Maui.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
    {
        var baseRequest = base.OnMeasure(widthConstraint, heightConstraint);
        
        // If width is constrained, calculate height based on text
        if (widthConstraint > 0 && !double.IsInfinity(widthConstraint))
        {
            // This uses the allocated Width, not widthConstraint. Before the first allocation it
            // returns the default of 100.
            var requiredHeight = CalculateRequiredHeight();
            if (requiredHeight > 0)
            {
                return new Microsoft.Maui.SizeRequest(new Microsoft.Maui.Graphics.Size(widthConstraint, requiredHeight));
            }
        }
        
        return baseRequest;
    }

    /// <summary>
    /// Calculates required height based on text content, font size, number of lines, and container width
    /// </summary>
    private double CalculateRequiredHeight()
    {
        // Width is not positive until the control has been laid out. Until then, and for empty
        // text, the height stays at 100.
        if (string.IsNullOrEmpty(Text) || Width <= 0 || FontSize <= 0)
        {
            return 100; // Default height
        }

        // Base line height based on font size (typically 1.2-1.3 of font size)
        double baseLineHeight = FontSize * 1.3;
        
        // Vertical padding (Padding + extra space for safety)
        int verticalPadding = 20;
        
        // Calculate available width for text (subtract horizontal padding)
        double availableWidth = Width - 32; // 16px padding on each side
        
        // Widths of 32 or less leave no room for text once the 16 px per side is taken off.
        if (availableWidth <= 0)
        {
            return 100; // Default height if width is not yet determined
        }

        // Calculate lines considering text wrapping
        int totalLines = CalculateWrappedLineCount(Text, availableWidth, FontSize);

        // Calculate required height
        double calculatedHeight = (totalLines * baseLineHeight) + verticalPadding;

        // Set reasonable minimum and maximum height bounds
        int minHeight = 100;
        int maxHeight = 500;
        // For example, at FontSize 14 a line is 18.2. Ten lines give 182 + 20 = 202, which is
        // kept. Thirty lines give 566, which is clamped to 500.
        _lastCalculatedHeight = Math.Clamp(calculatedHeight, minHeight, maxHeight);
        
        return _lastCalculatedHeight;
    }

    /// <summary>
    /// Calculates the number of lines needed for text wrapping in a multiline editor
    /// </summary>
    private int CalculateWrappedLineCount(string text, double maxWidth, double fontSize)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 1;
        }

        // Split text by explicit line breaks first
        var paragraphs = text.Split('\n');
        // Text is split on '\n' only. A trailing newline yields an empty paragraph that still adds
        // a line.
        int totalLines = 0;

        // Calculate approximate character width based on font size
        // For most fonts, average character width is approximately 0.5 * fontSize
        double avgCharWidth = CalculateAverageCharacterWidth(fontSize);

        foreach (var paragraph in paragraphs)
        {
            if (string.IsNullOrEmpty(paragraph))
            {
                // Empty line still counts as one line
                totalLines++;
            }
            else
            {
                // Calculate wrapped lines for this paragraph
                totalLines += CalculateWrappedLinesForParagraph(paragraph, maxWidth, avgCharWidth);
            }
        }

        return Math.Max(totalLines, 1);
    }

    /// <summary>
    /// Estimates average character width based on font size
    /// </summary>
    private double CalculateAverageCharacterWidth(double fontSize)
    {
        // For typical proportional fonts, average character width is approximately 0.5-0.6 * fontSize
        // This is a rough estimate that works well for most text
        return fontSize * 0.55;
    }

    /// <summary>
    /// Calculates how many lines a paragraph will occupy after wrapping
    /// </summary>
    private int CalculateWrappedLinesForParagraph(string paragraph, double maxWidth, double avgCharWidth)
    {
        if (maxWidth <= 0)
        {
            return 1;
        }

        // Split paragraph into words
        var words = paragraph.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        // A paragraph of only spaces or tabs still takes one line.
        if (words.Length == 0)
        {
            return 1;
        }

        int lineCount = 1;
        double currentLineWidth = 0;

        foreach (var word in words)
        {
            // At FontSize 14 a character is about 7.7 wide, so a 5-letter word is 38.5. After the
            // first word, a space adds 2.31.
            double wordWidth = word.Length * avgCharWidth;
            
            // Add space width between words (if not the first word)
            if (currentLineWidth > 0)
            {
                wordWidth += avgCharWidth * 0.3; // Approximate space width
            }

            // Check if word fits in current line
            if (currentLineWidth + wordWidth <= maxWidth)
            {
                currentLineWidth += wordWidth;
            }
            else
            {
                // Word doesn't fit, need to wrap
                if (wordWidth > maxWidth)
                {
                    // Word is longer than the entire line, need multiple lines
                    int linesNeeded = (int)Math.Ceiling(wordWidth / maxWidth);
                    // The first word starts on the line already counted
                    lineCount += currentLineWidth > 0 ? linesNeeded : linesNeeded - 1;
                    // For example, with maxWidth 100 and wordWidth 250, the word takes 3 lines and
                    // leaves 50 on the last one. If the current line already has text, all 3 lines
                    // are new.
                    currentLineWidth = wordWidth - ((linesNeeded - 1) * maxWidth);
                }
                else
                {
                    // Start new line with this word
                    lineCount++;
                    currentLineWidth = wordWidth;
                }
            }
        }

        return lineCount;
    }

    /// <summary>
    /// Override size allocated to adjust height if width changed
    /// </summary>
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        
        // Recalculate height when width changes
        if (width > 0 && !_isMeasuring)
        {
            _isMeasuring = true;
            try
            {
                var requiredHeight = CalculateRequiredHeight();
                if (Math.Abs(requiredHeight - _lastCalculatedHeight) > 1)
                {
                    HeightRequest = requiredHeight;
                }
            }
            finally
            {
                _isMeasuring = false;
            }
        }
    }
}
