/*
 * Holds optional project, plant and segment filters and a visibility flag for a search;
 * HasSegmentValue returns a stored flag instead of reading SegmentId.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;

public class SOOSearchParameters
{
    public SOOSearchParameters()
    {
    }

    public bool Visible = true;
    public int? ProjectId;
    public int? PlantId;
    public int? SegmentId;
    /// <summary>
    /// Starts as false, so HasSegmentValue stays false until a caller sets it, even when SegmentId
    /// has a value.
    /// </summary>
    private bool? _hasSegmentValue = false;

    public bool HasSegmentValue
    {
        get
        {
            if (!_hasSegmentValue.HasValue)
            {
                return SegmentId.HasValue ? true : false;
            }
            else
            {
                return _hasSegmentValue.Value;
            }
        }
        set
        {
            _hasSegmentValue = value;
        }
    }
}
