/* Placeholder for the uploader client localization script (de). */
