/*
 * Supplies per-species overlay settings for the camera page. For each of the two choices it holds
 * an overlay image and a SampleSide, and it also sets the choice labels, whether the second
 * picture inherits the first picture's side, and how many captures are requested. The constructor
 * fills in defaults and Init replaces them with values chosen from the calque found for a species
 * id. Select points Current at one entry, SwitchSelection moves it to the other entry for the
 * second picture, and GetPictureLabel names the picture being validated.
 */
using Velveno.Hunter.Helpers;
using Velveno.Hunter.Infrastructure;
using Velveno.Hunter.Repositories;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velveno.Hunter.Viewmodels.Pages;

public class ShapePictureManager
{
    private readonly CalqueRepository calqueRepository;
    /// <summary>
    /// True only in the default set, where the second picture takes the side recorded for the
    /// first.
    /// </summary>
    private bool keepSameOrientation;
    /// <summary>
    /// Only this initializer sets it to true and SwitchSelection sets it to false, so one manager
    /// instance covers a single two-picture pass.
    /// </summary>
    private bool isFirstPicture = true;

    /// <summary>
    /// Each building method returns a dictionary with both LEFT and RIGHT keys, so the lookups in
    /// Select and SwitchSelection always find an entry.
    /// </summary>
    public Dictionary<TwoChoicesSelection, ShapePictureValues> values = new();
    private TwoChoicesSelection currentSelection;

    public string LeftChoiceText { get; private set; }

    public string RightChoiceText { get; private set; }

    public ShapePictureValues Current { get; private set; }

    /// <summary>
    /// Set to 1 for "Canard" and to 2 for every other set.
    /// </summary>
    public int RequestedCaptureCount { get; private set; }

    public ShapePictureManager(CalqueRepository calqueRepository)
    {
        this.calqueRepository = calqueRepository;
        values = BuildDefault();
    }

    public async Task Init(Guid speciesId)
    {
        values = await BuildValues(speciesId);
    }

    /// <summary>
    /// Current is a reference to the dictionary entry, so the side write in SwitchSelection also
    /// shows through later reads of that entry.
    /// </summary>
    public void Select(TwoChoicesSelection selection)
    {
        currentSelection = selection;
        Current = values[currentSelection];
    }

    public void SwitchSelection()
    { 
        isFirstPicture = false;
        //We need to propagate the orientation chosen for the first picture
        if (keepSameOrientation)
        {
            // In the default set, if the first picture used LEFT (Side LEFT), the switch moves to
            // the RIGHT entry and overwrites its Side with LEFT, so both pictures record the same
            // side.
            var sideSelected = Current.Side;
            currentSelection = currentSelection == TwoChoicesSelection.LEFT ? TwoChoicesSelection.RIGHT : TwoChoicesSelection.LEFT; //We switch selection
            values[currentSelection].Side = sideSelected; //We assign the side selected earlier to the opposite wing
            Current = values[currentSelection];
        }
        else
        {
            currentSelection = currentSelection == TwoChoicesSelection.LEFT ? TwoChoicesSelection.RIGHT : TwoChoicesSelection.LEFT;
            Current = values[currentSelection];
        }
    }

    /// <summary>
    /// Spaces are removed from the chosen text. In the default set, a first picture on LEFT gives
    /// "AileGauche"; after the switch currentSelection is RIGHT, and the second branch again
    /// returns "AileGauche", matching the inherited side. In the other sets the label follows the
    /// current choice, for example "Dessus" and then "Dessous".
    /// </summary>
    public string GetPictureLabel()
    {
        if (keepSameOrientation)
        {
            if (isFirstPicture)
            {
                return currentSelection == TwoChoicesSelection.LEFT ? LeftChoiceText.Replace(" ", string.Empty) : RightChoiceText.Replace(" ", string.Empty);
            }
            else
            {
                return currentSelection == TwoChoicesSelection.LEFT ? RightChoiceText.Replace(" ", string.Empty) : LeftChoiceText.Replace(" ", string.Empty);
            }
        }
        else
        {
            return currentSelection == TwoChoicesSelection.RIGHT ? RightChoiceText.Replace(" ", string.Empty) : LeftChoiceText.Replace(" ", string.Empty);
        }
    }

    /// <summary>
    /// Besides returning the dictionary, every branch also sets the labels, the orientation flag
    /// and the capture count as side effects; a missing calque or calque name falls back to the
    /// defaults.
    /// </summary>
    private async Task<Dictionary<TwoChoicesSelection, ShapePictureValues>> BuildValues(Guid speciesId)
    {
        var calque = await calqueRepository.Get(speciesId);
        if (calque?.CalqueName is null)
        {
            return BuildDefault();
        }

        switch (calque.CalqueName)
        {
            case "Canard":
                LeftChoiceText = "Aile Gauche";
                RightChoiceText = "Aile Droite";
                keepSameOrientation = false;
                RequestedCaptureCount = 1;
                return new Dictionary<TwoChoicesSelection, ShapePictureValues>
                {
                    { TwoChoicesSelection.LEFT, new ShapePictureValues { ShapeSource = "canard.png", Side = SampleSide.LEFT } },
                    { TwoChoicesSelection.RIGHT, new ShapePictureValues { ShapeSource = "canard.png", Side = SampleSide.RIGHT } }
                };

            // Both entries record SampleSide.RIGHT here, so the two choices differ only in their
            // overlay image and label.
            case "Becasse":
                LeftChoiceText = "Dessus";
                RightChoiceText = "Dessous";
                keepSameOrientation = false;
                RequestedCaptureCount = 2;
                return new Dictionary<TwoChoicesSelection, ShapePictureValues>
                {
                    { TwoChoicesSelection.LEFT, new ShapePictureValues { ShapeSource = "becasse_becassine_dessus.png", Side = SampleSide.RIGHT } },
                    { TwoChoicesSelection.RIGHT, new ShapePictureValues { ShapeSource = "becasse_becassine_dessous.png", Side = SampleSide.RIGHT } }
                };

            case "Oie":
                LeftChoiceText = "Dessus";
                RightChoiceText = "Dessous";
                keepSameOrientation = false;
                RequestedCaptureCount = 2;
                return new Dictionary<TwoChoicesSelection, ShapePictureValues>
                {
                    { TwoChoicesSelection.LEFT, new ShapePictureValues { ShapeSource = "oie_dessus_ouverte.png", Side = SampleSide.RIGHT } },
                    { TwoChoicesSelection.RIGHT, new ShapePictureValues { ShapeSource = "oie_dessous.png", Side = SampleSide.RIGHT } }
                };

            case "CailleGrive":
                LeftChoiceText = "Dessus";
                RightChoiceText = "Dessous";
                keepSameOrientation = false;
                RequestedCaptureCount = 2;
                return new Dictionary<TwoChoicesSelection, ShapePictureValues>
                {
                    { TwoChoicesSelection.LEFT, new ShapePictureValues { ShapeSource = "caille_grive_dessus.png", Side = SampleSide.RIGHT } },
                    { TwoChoicesSelection.RIGHT, new ShapePictureValues { ShapeSource = "caille_grive_dessous.png", Side = SampleSide.RIGHT } }
                };

            // This name and any unrecognised name both get the default set.
            case "Tourterelle des bois":
            default:
                return BuildDefault();
        }
    }

    private Dictionary<TwoChoicesSelection, ShapePictureValues> BuildDefault()
    {
        LeftChoiceText = "Aile Gauche";
        RightChoiceText = "Aile Droite";
        keepSameOrientation = true;
        RequestedCaptureCount = 2;
        return new Dictionary<TwoChoicesSelection, ShapePictureValues>
            {
                { TwoChoicesSelection.LEFT, new ShapePictureValues { ShapeSource = "tourterellesdesbois.png", Side = SampleSide.LEFT} },
                { TwoChoicesSelection.RIGHT, new ShapePictureValues { ShapeSource = "tourterellesdesbois.png",Side = SampleSide.RIGHT} }
            };
    }
}
